/*
 * Tests of ChartLoader and Chart features beyond single plotters: series data from an ODBC query
 * with SQL parameters, parameter files reached by several address forms, and the HTML image map.
 * Further tests cover line and bar plotters sharing scales with a second Y axis, scrolling, and
 * background and point images. Others check red messages painted for unusable setups and charts
 * assembled in code with a paint listener. The ODBC test needs a reachable database server and
 * creates its own database and table.
 */
using System;
using System.Data.Odbc;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using SELTANIA.RChart;
using Xunit;

public class LoaderTests
{
    const string Size = "WIDTH=400\nHEIGHT=300\n";
    /// <summary>
    /// Connection string without a database name; each use appends the database to connect to.
    /// </summary>
    const string Server = "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Uid=postgres;Pwd=postgres;Database=";

    static void Exec(OdbcConnection c, string sql) { using (OdbcCommand k = new OdbcCommand(sql, c)) k.ExecuteNonQuery(); }

    [Fact]
    public void SerieDataComesFromAnOdbcQueryWithSqlParameters()
    {
        using (OdbcConnection c = new OdbcConnection(Server + "postgres"))
        {
            c.Open();
            // Creates the database only when it is missing, so repeated runs reuse it.
            using (OdbcCommand k = new OdbcCommand("select count(*) from pg_database where datname = 'rchart'", c))
                if (Convert.ToInt32(k.ExecuteScalar()) == 0) Exec(c, "create database rchart");
        }
        using (OdbcConnection c = new OdbcConnection(Server + "rchart"))
        {
            c.Open();
            // The table is recreated on every run, so the rows inserted next are its only data.
            Exec(c, "drop table if exists t; create table t (id int, g int, v float8)");
            Exec(c, "insert into t values (1, 3, 1.5), (2, 3, 4), (3, 4, 99), (4, 3, 2)");
        }
        ChartLoader l = new ChartLoader();
        l.setParameter("ODBC_DATABASE", Server + "rchart");
        l.setParameter("SERIE_1", "S");
        // [%G%] takes the SQL parameter G, so only rows with g = 3 are read, in id order: 1.5, 4
        // and 2. The row with 99 (g = 4) is left out.
        l.setParameter("SERIE_DATA_1", "ODBC:select v from t where g = [%G%] order by id");
        l.setSQLParameter("G", "3");
        l.build(false, false);
        // pSeries is read at 1, the number of the SERIE_1 key.
        DataSerie s = l.pSeries[1];
        Assert.Equal(new[] { 1.5, 4, 2 }, Array.ConvertAll(s.values, v => v.value));
    }

    [Fact]
    public void ParametersLoadFromRelativeAbsoluteAndFileAddresses()
    {
        // Working in the temp directory lets the relative file name resolve to the file written
        // next.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        File.WriteAllText("rchart%41params.properties", "TITLECHART=From file\nSERIE_1=S\nSERIE_DATA_1=1|2\n");
        string full = Path.GetFullPath("rchart%41params.properties");
        foreach (string a in new[] { "rchart%41params.properties", full, "file://" + full })
        {
            ChartLoader l = new ChartLoader();
            l.loadFromFile(a, true);
            Assert.Equal("From file", l.build(false, false).title.text);
        }
    }

    [Fact]
    public void ImageMapCarriesTipsLinksAndTarget()
    {
        ChartLoader l;
        Chart c = H.Build(Size + "CHART_SHOW_TIPS=TRUE\nCHART_LINKS_TARGET=_top\nSERIE_1=S\nSERIE_DATA_1=1|2\nSERIE_TIPS_1=one|two\nSERIE_LINKS_1=a.html|b.html", out l);
        // Saving to a temporary PNG paints the chart first, so the series hot areas exist when the
        // map is read.
        c.saveToFile(Path.GetTempFileName(), "PNG");
        string map = l.getHTMLImageMap("m");
        // Centre of the second point's hot area; 1 - 1 is the zero-based index of SERIE_1.
        Point p = H.Center(c.Plotters[0].getSerie(1 - 1), 1);
        Assert.StartsWith("<MAP NAME=\"m\" ><AREA SHAPE=POLY COORDS=\"", map);
        Assert.Contains("ALT=\"two\" HREF=\"b.html\" TARGET=\"_top\">", map);
        // The coordinates must include the point centre's Y minus 3, an edge of that point's
        // hot-area polygon.
        Assert.Contains(", " + (p.Y - 3) + ", ", map);
        // Splitting on "<AREA" gives one piece more than there are areas, so exactly two areas are
        // expected, one per value.
        Assert.Equal(2, map.Split(new[] { "<AREA" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void LineOverBarsSharesScalesAndUsesTheSecondAxis()
    {
        Chart c = H.Build(Size + "Y2AXIS=TRUE\nSERIE_1=B\nSERIE_TYPE_1=BAR\nSERIE_DATA_1=10|20\nSERIE_2=L\nSERIE_DATA_2=500|1000\nSERIE_SECONDYAXIS_2=TRUE");
        H.Render(c);
        Plotter bars = c.Plotters[0], line = c.Plotters[1];
        Assert.IsType<BarPlotter>(bars);
        // Both plotters share one X scale object, and the line's second Y scale is the scale of
        // the chart's Y2 axis.
        Assert.Same(bars.XScale, line.XScale);
        Assert.Same(c.Y2Axis.scale, line.Y2Scale);
        // Each Y range follows only its own series: the bars top out at 20, the line on the second
        // axis at 1000.
        Assert.Equal(20, bars.YScale.max);
        Assert.Equal(1000, line.Y2Scale.max);
        // The line's second point (x = 1, value 1000) is placed by the second Y scale and the
        // shared X scale.
        Assert.Equal(line.Y2Scale.getScreenCoord(1000), H.Center(line.getSerie(0), 1).Y);
        Assert.Equal(bars.XScale.getScreenCoord(1), H.Center(line.getSerie(0), 1).X);
    }

    [Fact]
    public void ScrollMovesTheViewAndTheMousePosition()
    {
        // The chart is 800 wide inside a 400-wide view, so later bars lie past the visible area
        // until it is scrolled.
        Chart c = H.Build(Size + "CHART_WIDTH=800\nSERIE_1=S\nSERIE_TYPE_1=BAR\nSERIE_DATA_1=10|10|10|10|10|10|10|10|10|10\nSERIE_STYLE_1=0000FF");
        c.withScroll = true;
        c.offsetX = 200;
        Bitmap b = H.Render(c);
        Scale xs = c.Plotters[0].XScale, ys = c.Plotters[0].YScale;
        // Bar 7 lies beyond 400 in chart coordinates; with offsetX at 200 it shows at v - 200 in
        // the bitmap.
        int v = xs.getScreenCoord(7);
        Assert.True(v > 400);
        Assert.True(H.Near(b.GetPixel(v - 200, ys.getScreenCoord(5)), Color.Blue));
        // Mouse positions are in view coordinates; the chart must add the offset back to read x =
        // 7.
        c.mouseMoved(v - 200, ys.getScreenCoord(5));
        Assert.Equal(7, c.currentValueX, 0);
        // The private cached image is read by reflection to check whether a full repaint replaces
        // it.
        Image first = (Image)typeof(Chart).GetField("img", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
        c.repaintAll = true;
        H.Render(c);
        // After the repaintAll render the old image is expected to be disposed, so reading Width
        // throws ArgumentException.
        Assert.Throws<ArgumentException>(() => first.Width);
    }

    static string Image(Color col, int size)
    {
        // Writes a square PNG of a single colour to the temp directory, named after the colour,
        // and returns its path.
        string f = Path.Combine(Path.GetTempPath(), "rchart_" + col.Name + ".png");
        using (Bitmap b = new Bitmap(size, size))
        {
            using (Graphics g = Graphics.FromImage(b)) g.Clear(col);
            b.Save(f, ImageFormat.Png);
        }
        return f;
    }

    [Fact]
    public void BackAndPointImagesAreDrawn()
    {
        Chart c = H.Build(Size + "BACK_IMAGE=" + Image(Color.Lime, 10) + "\nSERIE_1=S\nSERIE_DATA_1=1|2\nSERIE_POINT_IMAGE_1=file://" + Image(Color.Red, 12));
        Bitmap b = H.Render(c);
        Assert.True(H.Near(b.GetPixel(3, 3), Color.Lime));
        Point p = H.Center(c.Plotters[0].getSerie(0), 1);
        // A pixel 4 right of and 4 below the point centre must be red, so the 12-pixel point image
        // covers it.
        Assert.True(H.Near(b.GetPixel(p.X + 4, p.Y + 4), Color.Red));
    }

    static int RedMessage(Chart c)
    {
        c.setSize(400, 300);
        // Counts red pixels in a band near the top of a 400x300 render, where the error messages
        // checked below appear.
        return H.Count(H.Render(c), new Rectangle(25, 25, 370, 30), Color.Red);
    }

    [Fact]
    public void PaintReportsMissingPlottersAxesAndUncombinablePlotters()
    {
        Assert.True(RedMessage(H.Build(Size + "XAXIS=FALSE\nSERIE_1=S\nSERIE_DATA_1=1|2")) > 30);
        Assert.True(RedMessage(H.Build(Size + "YAXIS=FALSE\nSERIE_1=S\nSERIE_DATA_1=1|2")) > 30);
        // A pie combined with a line series must also produce a red message, while a pie alone, in
        // the next line, produces none.
        Assert.True(RedMessage(H.Build(Size + "SERIE_1=P\nSERIE_TYPE_1=PIE\nSERIE_DATA_1=1|2\nSERIE_2=S\nSERIE_DATA_2=1|2")) > 30);
        Assert.Equal(0, RedMessage(H.Build(Size + "SERIE_1=P\nSERIE_TYPE_1=PIE\nSERIE_DATA_1=1|2\nPIE_STYLE_1=0000FF\nPIE_STYLE_2=0000FF")));
        Chart c = H.Build(Size + "SERIE_1=S\nSERIE_DATA_1=1|2");
        // With every plotter removed, painting again must report the missing plotter.
        c.removePlotters();
        Assert.True(RedMessage(c) > 30);
    }

    class Listener : ChartListener
    {
        public int calls;
        /// <summary>
        /// Counts calls so the test can check the hook runs once per paint.
        /// </summary>
        public void paintUserExit(Chart c, Graphics g) { calls++; }
    }

    [Fact]
    public void ChartsBuiltInCodeDrawTheirSeriesAndCallTheListener()
    {
        Axis x = new Axis(Axis.HORIZONTAL, new Scale()), y = new Axis(Axis.VERTICAL, new Scale());
        Chart c = new Chart(new Title("Code"), new LinePlotter(), x, y);
        c.setY2Scale(new Axis(Axis.VERTICAL, new Scale()));
        c.addSerie(new LineDataSerie(new[] { new RValue(5), new RValue(50) }, new LineStyle(3, Color.Red, LineStyle.LINE_NORMAL)));
        c.addPlotter(new BarPlotter());
        // Plotters[1] is the bar plotter just added; its series goes to that plotter directly, not
        // through the chart.
        c.Plotters[1].addSerie(new BarDataSerie(new[] { new RValue(20) }, new FillStyle(Color.Blue)));
        Listener li = new Listener();
        c.setChartListener(li);
        c.setSize(400, 300);
        Assert.Equal(new Size(400, 300), c.getSize());
        Bitmap b = H.Render(c);
        Assert.Equal(1, li.calls);
        // The Y maximum comes from the line's 50, and the bars are drawn on the same Y scale.
        Assert.Equal(50, y.scale.max);
        Assert.True(H.Near(b.GetPixel(x.scale.getScreenCoord(0), y.scale.getScreenCoord(10)), Color.Blue));
        // Midway between the line points (0, 5) and (1, 50) the line lies at 27.5.
        Assert.True(H.Near(b.GetPixel(x.scale.getScreenCoord(0.5), y.scale.getScreenCoord(27.5)), Color.Red));
        // resetChart gets a pie plotter and nulls for the other parts; after it the first plotter
        // must draw the pie just right of its centre.
        c.resetChart(null, new PiePlotter(), null, null);
        c.addSerie(new PieDataSerie(new[] { new RValue(1) }, new[] { new FillStyle(Color.Blue) }, null, null));
        b = H.Render(c);
        Assert.True(H.Near(b.GetPixel(c.Plotters[0].x + c.Plotters[0].width / 2 + 5, c.Plotters[0].y + c.Plotters[0].height / 2), Color.Blue));
    }
}
