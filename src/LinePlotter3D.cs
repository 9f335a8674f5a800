/*
 * Draws line series as ribbons stacked in depth, painting the last serie first so that the first
 * ends on top. Each non-null value is passed to the serie's drawValue and gets a hot area w+6
 * pixels square just around the ribbon's top edge.
 */
namespace SELTANIA.RChart
{
    using System;
    using System.Drawing;

    /** Draws each serie as a ribbon at its own depth, the first serie in front.*/
    public class LinePlotter3D : LinePlotter
    {
        public LineStyle border = null;
        /** Pixels left between the ribbons of two series.*/
        public int interLineSpace = 0;

        public override void plot(Graphics g)
        {
            int n = getSeriesCount();
            if (n == 0) return;
            // Each serie gets depth/n pixels of depth: with depth 60 and 3 series d is 20, and
            // interLineSpace 5 leaves ribbons 15 thick. The width never falls below 1.
            int d = depth / n, w = Math.Max(1, d - interLineSpace);
            for (int k = n - 1; k >= 0; k--)
            {
                LineDataSerie s = (LineDataSerie)getSerie(k);
                s.hotAreas.removeAllElements();
                Scale ys = yScaleOf(s);
                Color c = s.fillStyle != null ? s.fillStyle.color : (s.style != null ? s.style.color : Color.Black);
                int off = k * d;
                Point prev = Point.Empty;
                bool hasPrev = false;
                for (int i = 0; i < s.size(); i++)
                {
                    // A null value ends the ribbon, so the next value starts a new one.
                    if (s.values[i] == null) { hasPrev = false; continue; }
                    Point p = new Point(XScale.getScreenCoord(s.getX(i)) + off, ys.getScreenCoord(s.values[i].value) - off);
                    if (hasPrev)
                    {
                        // Parallelogram from the previous point to this one, pushed w pixels right
                        // and w pixels up.
                        Point[] face = { prev, p, new Point(p.X + w, p.Y - w), new Point(prev.X + w, prev.Y - w) };
                        using (Brush b = new SolidBrush(c)) g.FillPolygon(b, face);
                        if (border != null) using (Pen pen = border.getPen()) g.DrawPolygon(pen, face);
                    }
                    s.drawValue(g, i, s.values[i].value, p.X, p.Y - w);
                    s.hotAreas.addElement(Polygon.rectangle(p.X - 3, p.Y - w - 3, w + 6, w + 6));
                    prev = p;
                    hasPrev = true;
                }
            }
        }
    }
}
