/*
 * Builds charts from newline-separated KEY=value text, paints them onto a white bitmap of the
 * chart's own size, then probes the result. Pixels are compared by approximate colour, and data
 * points are located from the centre of their hot-area polygons.
 */
using System;
using System.Drawing;
using SELTANIA.RChart;

// libgdiplus draws text through pango, which is not thread-safe: the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class H
{
    /** Loads "KEY=value" lines into a ChartLoader and builds the chart.*/
    public static Chart Build(string props, out ChartLoader loader)
    {
        loader = new ChartLoader();
        foreach (string line in props.Split('\n'))
        {
            // Only the first '=' splits the line, so a value may itself contain '='. Lines with no
            // key before an '=' (i <= 0), blank ones included, are skipped.
            int i = line.IndexOf('=');
            if (i > 0) loader.setParameter(line.Substring(0, i).Trim(), line.Substring(i + 1).Trim());
        }
        return loader.build(false, false);
    }

    public static Chart Build(string props) { ChartLoader l; return Build(props, out l); }

    public static Bitmap Render(Chart c)
    {
        Size s = c.getSize();
        Bitmap b = new Bitmap(s.Width, s.Height);
        using (Graphics g = Graphics.FromImage(b)) { g.Clear(Color.White); c.paint(g); }
        return b;
    }

    public static bool Near(Color a, Color b)
    {
        // Each channel must differ by less than 40, so blended edge pixels still match. Alpha is
        // ignored.
        return Math.Abs(a.R - b.R) < 40 && Math.Abs(a.G - b.G) < 40 && Math.Abs(a.B - b.B) < 40;
    }

    public static int Count(Bitmap b, Rectangle r, Color c)
    {
        int n = 0;
        // The rectangle is clipped to the bitmap, so only its part inside the image is counted.
        for (int x = Math.Max(0, r.X); x < Math.Min(b.Width, r.Right); x++)
            for (int y = Math.Max(0, r.Y); y < Math.Min(b.Height, r.Bottom); y++)
                if (Near(b.GetPixel(x, y), c)) n++;
        return n;
    }

    public static Point Center(DataSerie s, int k)
    {
        Polygon p = (Polygon)s.hotAreas.elementAt(k);
        int x = 0, y = 0;
        for (int i = 0; i < p.size(); i++) { x += p.getX(i); y += p.getY(i); }
        // Integer average of the vertices. For x values 10, 13, 13, 10 it gives 46 / 4 = 11, not
        // 11.5.
        return new Point(x / p.size(), y / p.size());
    }
}
