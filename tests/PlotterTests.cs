/*
 * Rendering tests for each plotter type: line, curve, least squares, candlestick, max/min,
 * bubbles, 3D line, several bar forms, pie and radar. Each builds a 400x300 chart from KEY=value
 * text and renders it. Data values are then turned into screen positions through the plotter's
 * scales, and the test checks pixel colours there or the hot-area polygons recorded per data
 * point. Pie and radar checks derive the centre and radius from the plotter bounds.
 */
using System;
using System.Drawing;
using System.Globalization;
using SELTANIA.RChart;
using Xunit;

public class PlotterTests
{
    const string Size = "WIDTH=400\nHEIGHT=300\n";

    /// <summary>
    /// Series index i is zero-based within plotter p.
    /// </summary>
    static DataSerie Serie(Chart c, int p, int i) { return c.Plotters[p].getSerie(i); }

    [Fact]
    public void LineIsDrawnBetweenPointsAndBrokenByNull()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_DATA_1=10|20|NULL|10|30\nSERIE_STYLE_1=3|RED|NORMAL");
        Bitmap b = H.Render(c);
        DataSerie s = Serie(c, 0, 0);
        // Four non-null values give four hot areas; the NULL value gets none.
        Assert.Equal(4, s.hotAreas.size());
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // Hot area 3 belongs to the value 30 at x = 4, so NULL still keeps its x slot.
        Assert.Equal(new Point(xs.getScreenCoord(4), ys.getScreenCoord(30)), H.Center(s, 3));
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(0.5), ys.getScreenCoord(15)), Color.Red));
        // Between 20 at x = 1 and the NULL at x = 2 no line is drawn, nor between the NULL and 10
        // at x = 3.
        Assert.False(H.Near(b.GetPixel(xs.getScreenCoord(1.5), ys.getScreenCoord(17.5)), Color.Red));
        Assert.False(H.Near(b.GetPixel(xs.getScreenCoord(2.5), ys.getScreenCoord(12.5)), Color.Red));
        CultureInfo culture = CultureInfo.CurrentCulture;
        // In a culture with a comma decimal separator, "1.5" must still parse as 1.5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Assert.Equal(1.5, Serie(H.Build(Size + "SERIE_1=S\nSERIE_DATA_1=1.5|2"), 0, 0).values[0].value); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    static int RedRow(Bitmap b, int x)
    {
        int sum = 0, n = 0;
        for (int y = 0; y < b.Height; y++) if (H.Near(b.GetPixel(x, y), Color.Red)) { sum += y; n++; }
        // Average y of the red pixels in column x, or -1 when the column has none.
        return n == 0 ? -1 : sum / n;
    }

    [Fact]
    public void CurvesBendAndLeastSquaresFits()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_TYPE_1=CURVE\nSERIE_DATA_1=0|10|0|10\nSERIE_STYLE_1=2|RED|NORMAL");
        Bitmap b = H.Render(c);
        Assert.IsType<CurvePlotter>(c.Plotters[0]);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        Assert.InRange(RedRow(b, xs.getScreenCoord(1)), ys.getScreenCoord(10) - 4, ys.getScreenCoord(10) + 4);
        // A straight line from (0, 0) to (1, 10) passes 5 at x = 0.5; the curve must bend up to
        // about 7.5.
        Assert.InRange(RedRow(b, xs.getScreenCoord(0.5)), ys.getScreenCoord(7.5) - 4, ys.getScreenCoord(7.5) + 4);
        c = H.Build(Size + "SERIE_1=S\nSERIE_TYPE_1=LINE_LEAST_SQUARES\nSERIE_DATA_1=0|20|0|20\nSERIE_STYLE_1=2|RED|NORMAL");
        b = H.Render(c);
        xs = c.Plotters[0].XScale; ys = c.Plotters[0].YScale;
        // Least squares on 0, 20, 0, 20 at x = 0..3: the means are 1.5 and 10. The slope is (15 -
        // 5 - 5 + 15) / 5 = 4 and the intercept is 10 - 4 × 1.5 = 4, so the line is 10 at x = 1.5
        // and 4 at x = 0.
        Assert.InRange(RedRow(b, xs.getScreenCoord(1.5)), ys.getScreenCoord(10) - 4, ys.getScreenCoord(10) + 4);
        Assert.InRange(RedRow(b, xs.getScreenCoord(0) + 1), ys.getScreenCoord(4) - 4, ys.getScreenCoord(4) + 4);
    }

    [Fact]
    public void CandlesticksTakeTheColourOfTheirDirection()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_DATA_1=10|20\nSERIE_CLOSE_DATA_1=20|10\nSERIE_MAX_DATA_1=25|25\nSERIE_MIN_DATA_1=5|5\nSERIE_LINE_TYPE_1=CANDLESTICK\nSERIE_OPENCLOSE_WIDTH_1=10");
        Bitmap b = H.Render(c);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        Assert.Equal(LinePlotter.MM_CANDLESTICK, ((LinePlotter)c.Plotters[0]).MaxMinType);
        // The first candle rises from 10 to 20 and must be green; the second falls from 20 to 10
        // and must be red. Both are probed at 15, 3 pixels right of centre inside the 10-pixel
        // body.
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(0) + 3, ys.getScreenCoord(15)), Color.Green));
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(1) + 3, ys.getScreenCoord(15)), Color.Red));
        Polygon hot = (Polygon)Serie(c, 0, 0).hotAreas.elementAt(0);
        // The hot area reaches the max of 25: 24 lies inside, 26 lies outside.
        Assert.True(hot.contains(xs.getScreenCoord(0), ys.getScreenCoord(24)));
        Assert.False(hot.contains(xs.getScreenCoord(0), ys.getScreenCoord(26)));
    }

    [Fact]
    public void MaxMinBarsAndBubbles()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_DATA_1=10|20\nSERIE_MAX_DATA_1=15|30\nSERIE_MIN_DATA_1=5|12\nSERIE_MAXMIN_STYLE_1=3|BLUE|NORMAL");
        Bitmap b = H.Render(c);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // The Y range widens to include the max of 30 and the min of 5.
        Assert.True(ys.max >= 30 && ys.min <= 5);
        // The second point's max/min bar spans 12 to 30, so 27 lies on it.
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(1), ys.getScreenCoord(27)), Color.Blue));
        c = H.Build(Size + "SERIE_1=S\nSERIE_DATA_1=10|20\nSERIE_MAX_DATA_1=2|4\nSERIE_BUBBLE_1=TRUE\nSERIE_FILL_BUBBLE_1=TRUE\nSERIE_STYLE_1=1|GREEN|NORMAL");
        b = H.Render(c);
        xs = c.Plotters[0].XScale; ys = c.Plotters[0].YScale;
        // The filled bubble around the second point (value 20, max data 4) must cover 23 but not
        // 25.
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(1), ys.getScreenCoord(23)), Color.Green));
        Assert.False(H.Near(b.GetPixel(xs.getScreenCoord(1), ys.getScreenCoord(25)), Color.Green));
    }

    [Fact]
    public void Line3DDrawsRibbonsBehindTheFrontPlane()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_TYPE_1=LINE3D\nSERIE_DATA_1=10|10\nSERIE_STYLE_1=1|BLUE|NORMAL");
        Bitmap b = H.Render(c);
        Plotter p = c.Plotters[0];
        Assert.Equal(20, p.depth);
        int x = (p.XScale.getScreenCoord(0) + p.XScale.getScreenCoord(1)) / 2, y = p.YScale.getScreenCoord(10);
        // Midway between the points, the ribbon must show 10 pixels right of and 8 up from the
        // front line.
        Assert.True(H.Near(b.GetPixel(x + 10, y - 8), Color.Blue));
        Assert.Equal(2, Serie(c, 0, 0).hotAreas.size());
    }

    [Fact]
    public void VerticalAndHorizontalBarsReachTheirValues()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_TYPE_1=BAR\nSERIE_DATA_1=10|20\nSERIE_STYLE_1=0000FF");
        Bitmap b = H.Render(c);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // Bar 1 reaches 20, so 19 lies inside it; bar 0 reaches 10, so 11 lies above it.
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(1), ys.getScreenCoord(19)), Color.Blue));
        Assert.False(H.Near(b.GetPixel(xs.getScreenCoord(0), ys.getScreenCoord(11)), Color.Blue));
        Assert.Equal(2, Serie(c, 0, 0).hotAreas.size());
        // The first vertex of bar 1's hot area sits at the level of the value 20.
        Assert.Equal(ys.getScreenCoord(20), ((Polygon)Serie(c, 0, 0).hotAreas.elementAt(1)).getY(0));
        c = H.Build(Size + "SERIE_1=S\nSERIE_TYPE_1=BAR\nSERIE_DATA_1=10|20\nSERIE_STYLE_1=0000FF\nBARCHART_VERTICAL=FALSE");
        b = H.Render(c);
        xs = c.Plotters[0].XScale; ys = c.Plotters[0].YScale;
        // With BARCHART_VERTICAL=FALSE the roles swap: values run along X and categories along Y.
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(19), ys.getScreenCoord(1)), Color.Blue));
        Assert.False(H.Near(b.GetPixel(xs.getScreenCoord(11), ys.getScreenCoord(0)), Color.Blue));
    }

    [Fact]
    public void StackedBarsSitOnThePreviousSerie()
    {
        string two = Size + "BARCHART_CUMULATIVE=TRUE\nSERIE_1=A\nSERIE_TYPE_1=BAR\nSERIE_DATA_1=10|5\nSERIE_STYLE_1=0000FF\nSERIE_2=B\nSERIE_TYPE_2=BAR\nSERIE_DATA_2=20|5\nSERIE_STYLE_2=FF0000\n";
        Chart c = H.Build(two);
        Bitmap b = H.Render(c);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // Stacking makes the column at x = 0 reach 10 + 20 = 30.
        Assert.True(ys.max >= 30);
        Polygon top = (Polygon)Serie(c, 0, 1).hotAreas.elementAt(0);
        // B's first bar spans 10 to 30: vertex 0 at the top, vertex 2 on top of A's bar.
        Assert.Equal(ys.getScreenCoord(30), top.getY(0));
        Assert.Equal(ys.getScreenCoord(10), top.getY(2));
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(0), ys.getScreenCoord(20)), Color.Red));
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(0), ys.getScreenCoord(5)), Color.Blue));
        c = H.Build(two + "BARCHART_CUMULATIVE_BACK_COMPATIBLE=TRUE");
        H.Render(c);
        // With the back-compatible flag, the first series' hot area is the one whose top is at 30,
        // so the stacking order differs from the default.
        Assert.Equal(c.Plotters[0].YScale.getScreenCoord(30), ((Polygon)Serie(c, 0, 0).hotAreas.elementAt(0)).getY(0));
    }

    [Fact]
    public void NegativeBarsUseNegativeStyle()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_TYPE_1=BAR\nSERIE_DATA_1=-10|10\nSERIE_STYLE_1=0000FF\nSERIE_NEGATIVE_STYLE_1=FF0000");
        Bitmap b = H.Render(c);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // The negative value -10 at x = 0 is drawn in the negative style, so -5 must be red.
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(0), ys.getScreenCoord(-5)), Color.Red));
        Assert.True(H.Near(b.GetPixel(xs.getScreenCoord(1), ys.getScreenCoord(5)), Color.Blue));
    }

    [Fact]
    public void Bars3DHaveADarkerSideFace()
    {
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_TYPE_1=BAR3D\nSERIE_DATA_1=10|20\nSERIE_STYLE_1=0000FF\nBARCHART3D_FULL_DEPTH=TRUE");
        Bitmap b = H.Render(c);
        Polygon r = (Polygon)Serie(c, 0, 0).hotAreas.elementAt(1);
        Assert.Equal(20, c.Plotters[0].depth);
        // The midpoint of the front face must show the series colour. Five pixels right of the
        // face lies the side face at half brightness, 0, 0, 127.
        Assert.True(H.Near(b.GetPixel((r.getX(0) + r.getX(1)) / 2, (r.getY(0) + r.getY(2)) / 2), Color.Blue));
        Assert.True(H.Near(b.GetPixel(r.getX(1) + 5, (r.getY(1) + r.getY(2)) / 2), Color.FromArgb(0, 0, 127)));
    }

    [Fact]
    public void PieSlicesLieAtTheirAngles()
    {
        Chart c = H.Build(Size + "SERIE_1=P\nSERIE_TYPE_1=PIE\nSERIE_DATA_1=1|1|2\nPIE_STYLE_1=FF0000\nPIE_STYLE_2=00FF00\nPIE_STYLE_3=0000FF\nSERIE_TOGETHER_1=0|0|1");
        Bitmap b = H.Render(c);
        Plotter p = c.Plotters[0];
        // The radius is 0.7 of half the smaller plot side; a 300 by 200 plot gives 0.7 × 100 = 70.
        int cx = p.x + p.width / 2, cy = p.y + p.height / 2, r = (int)(0.7 * Math.Min(p.width, p.height) / 2);
        // Values 1, 1, 2 give slices of 90, 90 and 180 degrees. The first must cover the lower
        // right, the second the lower left.
        Assert.True(H.Near(b.GetPixel(cx + r / 3, cy + r / 3), Color.Red));
        Assert.True(H.Near(b.GetPixel(cx - r / 3, cy + r / 3), Color.Lime));
        // The third slice, marked 1 in SERIE_TOGETHER_1, must reach r/20 beyond the radius above
        // the centre.
        Assert.True(H.Near(b.GetPixel(cx, cy - r - r / 20), Color.Blue));
        DataSerie s = Serie(c, 0, 0);
        Assert.Equal(3, s.hotAreas.size());
        // The second hot area must contain the lower-left probe point that is painted lime.
        Assert.True(((Polygon)s.hotAreas.elementAt(1)).contains(cx - r / 3, cy + r / 3));
    }

    [Fact]
    public void RadarPointAtMaxLiesOnTheOuterRing()
    {
        Chart c = H.Build(Size + "RADARCHART_FACTOR_MAX=10|10|10\nSERIE_1=A\nSERIE_TYPE_1=RADAR\nSERIE_DATA_1=10|5|5\nSERIE_2=B\nSERIE_TYPE_2=RADAR\nSERIE_DATA_2=10|10|10");
        H.Render(c);
        Plotter p = c.Plotters[0];
        int cx = p.x + p.width / 2, cy = p.y + p.height / 2, r = (int)(0.7 * Math.Min(p.width, p.height) / 2);
        DataSerie a = Serie(c, 0, 0), o = Serie(c, 0, 1);
        // With every factor maximum at 10, A's first value of 10 lies on the outer ring straight
        // above the centre.
        Assert.Equal(new Point(cx, cy - r), H.Center(a, 0));
        for (int k = 0; k < 3; k++)
        {
            Point q = H.Center(o, k);
            // Every value of B is at its maximum, so each point lies within 1.5 pixels of the
            // radius.
            Assert.InRange(Math.Sqrt((q.X - cx) * (q.X - cx) + (q.Y - cy) * (q.Y - cy)), r - 1.5, r + 1.5);
        }
        Point half = H.Center(a, 1), full = H.Center(o, 1);
        // A's second value of 5 is half its maximum, so its x lies halfway between the centre and
        // B's second point.
        Assert.InRange(half.X, (cx + full.X) / 2 - 1, (cx + full.X) / 2 + 1);
    }
}
