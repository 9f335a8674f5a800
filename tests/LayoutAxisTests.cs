/*
 * Layout and axis tests, each starting from a 400x300 line chart with values 0, 10, 20, 30 plus
 * extra keys. Each checks either pixels of the rendered bitmap or the scale, tick and mouse-state
 * fields the chart exposes. Scales turn data values into pixel positions, so assertions can aim at
 * a chosen data point.
 */
using System;
using System.Drawing;
using SELTANIA.RChart;
using Xunit;

public class LayoutAxisTests
{
    const string Line = "SERIE_1=S\nSERIE_TYPE_1=LINE\nSERIE_DATA_1=0|10|20|30\nWIDTH=400\nHEIGHT=300\n";

    [Theory]
    [InlineData("RIGHT")]
    [InlineData("TOP")]
    [InlineData("BOTTOM")]
    public void TitleAndLegendLandInTheirLayoutRegions(string position)
    {
        Chart c = H.Build(Line + "TITLECHART=Sales\nTITLE_COLOR=RED\nXLABEL=Month\nYLABEL=Amount\nLEGEND_FILL=YELLOW\nLEGEND_POSITION=" + position);
        Bitmap b = H.Render(c);
        // A pixel just inside the legend's corner must show the LEGEND_FILL colour.
        Assert.True(H.Near(b.GetPixel(c.legend.x + 2, c.legend.y + 2), Color.Yellow));
        Rectangle title = new Rectangle(c.title.x, c.title.y, c.title.width, c.title.height);
        int inside = H.Count(b, title, Color.Red);
        Assert.True(inside > 20);
        // Every red pixel in the whole image must fall inside the title bounds, so the red title
        // is drawn nowhere else.
        Assert.Equal(inside, H.Count(b, new Rectangle(0, 0, b.Width, b.Height), Color.Red));
        Assert.NotNull(c.XLabel);
        Assert.NotNull(c.YLabel);
    }

    [Fact]
    public void MouseMovedGivesTheValuesUnderThePoint()
    {
        Chart c = H.Build(Line + "CHART_SHOW_TIPS=TRUE");
        H.Render(c);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // Moves the mouse to the screen position of (2, 20), the third value of S.
        c.mouseMoved(xs.getScreenCoord(2), ys.getScreenCoord(20));
        Assert.Equal(2, c.currentValueX, 1);
        Assert.Equal(20, c.currentValueY, 0);
        Assert.Equal("S", c.selectedSerie);
        Assert.Equal(2, c.selectedSeriePoint);
        Assert.False(H.Build(Line + "CHART_SHOW_TIPS=OFF").activateSelection);
    }

    [Fact]
    public void GivenScaleLimitsStayUnlessTheDataPassThemAndBarsCountTheirBase()
    {
        Chart c = H.Build(Line + "XSCALE_MIN=-2\nXSCALE_MAX=5\nYSCALE_MIN=-10\nYSCALE_MAX=20");
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // The given X limits and Y minimum stay, but the Y maximum of 20 grows to 30 because the
        // data reach 30.
        Assert.Equal(new[] { -2.0, 5.0, -10.0, 30.0 }, new[] { xs.min, xs.max, ys.min, ys.max });
        c = H.Build(Line.Replace("LINE", "BAR").Replace("0|10|20|30", "60|75|90") + "BARCHART_BASE=100");
        ys = c.Plotters[0].YScale;
        // With bar values 60..90 and base 100, the Y range runs from the smallest value to the
        // base: 60 to 100.
        Assert.Equal(new[] { 60.0, 100.0 }, new[] { ys.min, ys.max });
    }

    [Fact]
    public void LogScaleMapsBothWays()
    {
        Chart c = H.Build(Line.Replace("0|10|20|30", "1|10|100|1000") + "YSCALE_LOG=TRUE");
        H.Render(c);
        Scale ys = c.Plotters[0].YScale;
        Assert.IsType<LogScale>(ys);
        int p1 = ys.getScreenCoord(1), p10 = ys.getScreenCoord(10), p100 = ys.getScreenCoord(100);
        // On a log scale equal ratios get equal distances: the gap from 1 to 10 must match the gap
        // from 10 to 100 within one pixel.
        Assert.InRange(p1 - p10 - (p10 - p100), -1, 1);
        // Five pixels inside the plot's left edge, at the height of 100, the value read back must
        // be about 100.
        c.mouseMoved(c.Plotters[0].x + 5, p100);
        Assert.InRange(c.currentValueY, 95, 105);
        Assert.Equal(new[] { "1", "10", "100", "1000" }, c.YAxis.getTicks().FindAll(t => t.big).ConvertAll(t => t.label).ToArray());
    }

    [Fact]
    public void TickLabelsAndDatesReplaceNumbers()
    {
        Chart c = H.Build(Line + "XAXIS_LABELS=A|B|C|D");
        Assert.Equal(new[] { "A", "B", "C", "D" }, c.XAxis.getTicks().ConvertAll(t => t.label).ToArray());
        c = H.Build(Line + "XAXIS_DATE_STEP=m\nXAXIS_INITIAL_DATE=31-01-2020\nXAXIS_DATE_FORMAT=yyyy-MM-dd\nBIG_TICK_INTERVALX=1");
        // Monthly steps from a month's last day are expected to land on the last day of each
        // following month, whatever its length.
        Assert.Equal(new[] { "2020-01-31", "2020-02-29", "2020-03-31", "2020-04-30" }, c.XAxis.getTicks().ConvertAll(t => t.label).ToArray());
        c = H.Build(Line + "YAXIS_LABEL_FORMAT={0:F1} kg\nTICK_INTERVALY=5\nBIG_TICK_INTERVALY=2");
        // Small ticks every 5 with a big tick every 2 small ones put labelled ticks every 10. Each
        // is formatted with one decimal and the unit.
        Assert.Equal(new[] { "0.0 kg", "10.0 kg", "20.0 kg", "30.0 kg" }, c.YAxis.getTicks().FindAll(t => t.big).ConvertAll(t => t.label).ToArray());
    }

    [Fact]
    public void ZeroLineFollowsCeroAxis()
    {
        const string bars = "SERIE_1=S\nSERIE_TYPE_1=BAR\nSERIE_DATA_1=-5|5\nWIDTH=400\nHEIGHT=300\n";
        Chart c = H.Build(bars);
        Bitmap b = H.Render(c);
        // At x = -0.8, left of the first bar, only the zero axis line can darken the zero level.
        // The pixel below is also accepted to allow for rounding.
        int x = c.Plotters[0].XScale.getScreenCoord(-0.8), y = c.Plotters[0].YScale.getScreenCoord(0);
        Assert.True(b.GetPixel(x, y).R < 200 || b.GetPixel(x, y + 1).R < 200);
        c = H.Build(bars + "CERO_XAXIS=NO");
        b = H.Render(c);
        // With CERO_XAXIS=NO both probed pixels must stay white.
        Assert.True(H.Near(b.GetPixel(x, y), Color.White) && H.Near(b.GetPixel(x, y + 1), Color.White));
    }
}
