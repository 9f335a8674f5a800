/*
 * Draws a pie serie slice by slice, with angles in proportion to the absolute values. With
 * effect3D a first pass paints darkened edges under all slices, and a second pass paints the tops,
 * borders, hot areas and labels, so the tops always cover the edges.
 */
namespace SELTANIA.RChart
{
    using System;
    using System.Drawing;

    /** Draws a pie: one slice per value, clockwise from 3 o'clock, its angle in proportion to the
        value, exploded slices moved out, labels at textDistanceToCenter.*/
    public class PiePlotter : Plotter
    {
        /** Format of the percentages ("{0:F1}%" style or a number format); empty gives "12%".*/
        public string labelFormat = "";
        /** Radius as a part of half the smaller side of the plot.*/
        public double radiusModifier = 0.7;
        /** Draws the pie's edge below it.*/
        public bool effect3D = false;
        public LineStyle border = null;
        /** Line from each slice to its label.*/
        public LineStyle labelLine = null;

        private static Color[] palette = { Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.Orange, Color.Cyan, Color.Magenta, Color.Gray };

        public override int getNeedsAxis() { return 0; }

        public override bool getCombinable() { return false; }

        protected override void plotSerie(Graphics g, DataSerie ds, int index)
        {
            PieDataSerie s = (PieDataSerie)ds;
            double total = 0;
            // Slices use absolute values, so a negative value still gets a slice of its size; an
            // all-zero serie draws nothing.
            for (int i = 0; i < s.size(); i++) total += Math.Abs(s.values[i].value);
            if (total == 0) return;
            int r = (int)(radiusModifier * Math.Min(width, height) / 2);
            // For a 400 by 300 plot and radiusModifier 0.7, r is 105 and the 3D edge is 13 pixels;
            // the edge is never under 4.
            int cx = x + width / 2, cy = y + height / 2, edge = effect3D ? Math.Max(4, r / 8) : 0;
            // The centre moves up by half the edge so that the pie and its edge stay centred
            // together.
            cy -= edge / 2;
            for (int pass = effect3D ? 0 : 1; pass < 2; pass++)
            {
                double start = 0;
                for (int i = 0; i < s.size(); i++)
                {
                    double v = Math.Abs(s.values[i].value), sweep = 360 * v / total, mid = (start + sweep / 2) * Math.PI / 180;
                    int ox = 0, oy = 0;
                    if (s.exploded != null && i < s.exploded.Length && s.exploded[i])
                    {
                        // An exploded slice moves out a tenth of the radius along its middle
                        // angle.
                        ox = (int)Math.Round(Math.Cos(mid) * r * 0.1);
                        oy = (int)Math.Round(Math.Sin(mid) * r * 0.1);
                    }
                    Color c = (s.styles != null && i < s.styles.Length && s.styles[i] != null) ? s.styles[i].color : palette[i % palette.Length];
                    int px = cx + ox, py = cy + oy;
                    if (pass == 0)
                    {
                        // The edge is drawn as the slice repeated 1 to edge pixels lower, in its
                        // colour at half brightness.
                        using (Brush b = new SolidBrush(Color.FromArgb(c.A, c.R / 2, c.G / 2, c.B / 2)))
                            for (int e = edge; e > 0; e--) g.FillPie(b, px - r, py - r + e, 2 * r, 2 * r, (float)start, (float)sweep);
                    }
                    else
                    {
                        using (Brush b = new SolidBrush(c)) g.FillPie(b, px - r, py - r, 2 * r, 2 * r, (float)start, (float)sweep);
                        if (border != null) using (Pen p = border.getPen()) g.DrawPie(p, px - r, py - r, 2 * r, 2 * r, (float)start, (float)sweep);
                        Polygon hot = new Polygon();
                        hot.addPoint(px, py);
                        // The hot area is the centre plus arc points about every 5 degrees; a 90
                        // degree slice gives 18 steps, so 19 arc points.
                        int steps = Math.Max(1, (int)(sweep / 5));
                        for (int k = 0; k <= steps; k++)
                        {
                            double a = (start + sweep * k / steps) * Math.PI / 180;
                            hot.addPoint(px + (int)Math.Round(Math.Cos(a) * r), py + (int)Math.Round(Math.Sin(a) * r));
                        }
                        s.hotAreas.addElement(hot);
                        drawLabel(g, s, i, v * 100 / total, px, py, r, mid);
                    }
                    start += sweep;
                }
            }
        }

        private void drawLabel(Graphics g, PieDataSerie s, int i, double percent, int px, int py, int r, double mid)
        {
            if (s.valueFont == null) return;
            // Percentages are rounded to whole numbers unless labelFormat is set.
            string t = s.drawPercentages
                ? (labelFormat.Length == 0 ? Math.Round(percent) + "%" : DataSerie.format(labelFormat, percent))
                : s.getLabel(i, s.values[i].value);
            // A slice's label text goes in front of its value.
            if (s.labels != null && i < s.labels.Length) t = s.labels[i] + " " + t;
            // The label sits on the slice's middle angle at textDistanceToCenter times the radius;
            // the label line runs from the rim to that point, and the text is centred on it.
            int lx = px + (int)(Math.Cos(mid) * r * s.textDistanceToCenter), ly = py + (int)(Math.Sin(mid) * r * s.textDistanceToCenter);
            if (labelLine != null) labelLine.draw(g, px + (int)(Math.Cos(mid) * r), py + (int)(Math.Sin(mid) * r), lx, ly);
            SizeF sz = g.MeasureString(t, s.valueFont);
            using (Brush b = new SolidBrush(s.valueColor)) g.DrawString(t, s.valueFont, b, lx - sz.Width / 2, ly - sz.Height / 2);
        }
    }
}
