/*
 * Draws a radar chart. It takes the number of spokes from the longest serie, optionally fills the
 * area, draws the grid rings, spokes, factor names and border, then draws every serie as a polygon
 * over the spokes. Each value's distance from the centre comes from the limits of its factor,
 * which all series share, and each serie's hot areas are cleared and rebuilt on every plot.
 */
namespace SELTANIA.RChart
{
    using System;
    using System.Drawing;

    /** Radar chart: one spoke per factor from 12 o'clock clockwise, each scaled from its min at
        the centre to its max on the outer ring, grid rings per tick and each serie as a closed
        polygon through its values.*/
    public class RadarPlotter : Plotter
    {
        /** Radius as a part of half the smaller side of the plot.*/
        public double radiusModifier = 0.7;
        /** Rings are circles instead of polygons.*/
        public bool drawCircle = false;
        public FillStyle backStyle = null;
        /** Thresholds that choose a point's colour from pointColors.*/
        public double[] pointColorScale = null;
        public Color[] pointColors = null;
        public Color[] factorColors = null;
        /// <summary>
        /// Outline of the outer ring, drawn after the spokes; null leaves it out.
        /// </summary>
        public LineStyle border = new LineStyle(1, Color.Black, LineStyle.LINE_NORMAL);
        public LineStyle gridStyle = new LineStyle(1, Color.LightGray, LineStyle.LINE_NORMAL);
        public Font gridFont = new Font(new FontFamily("Arial"), 8.0f);
        public Color gridFontColor = Color.Black;
        public Font factorFont = new Font(new FontFamily("Arial"), 9.0f);
        public Color factorColor = Color.Black;
        public double[] factorMaxs = null;
        public double[] factorMins = null;
        public string[] factorNames = null;
        public int ticks = 5;
        public int pointSize = 6;

        public override int getNeedsAxis() { return 0; }

        public override bool getCombinable() { return false; }

        private int factors()
        {
            int n = 0;
            // The number of spokes is the size of the longest serie.
            for (int i = 0; i < getSeriesCount(); i++) n = Math.Max(n, getSerie(i).size());
            return n;
        }

        /** Max and min of factor f: the given ones, else the largest value and 0.*/
        private double[] limits(int f)
        {
            // The max starts at 0, so a factor whose values are all negative gets max 0 unless
            // factorMaxs gives one.
            double mx = 0;
            for (int i = 0; i < getSeriesCount(); i++)
                if (f < getSerie(i).size() && getSerie(i).values[f] != null) mx = Math.Max(mx, getSerie(i).values[f].value);
            if (factorMaxs != null && f < factorMaxs.Length) mx = factorMaxs[f];
            double mn = (factorMins != null && f < factorMins.Length) ? factorMins[f] : 0;
            return new double[] { mn, mx };
        }

        private PointF spoke(int f, int n, double part, int cx, int cy, int r)
        {
            // Angles start at -90 degrees, 12 o'clock, and grow clockwise on screen; with 4
            // factors, factor 1 lies at 0 degrees, right of the centre.
            double a = (-90 + 360.0 * f / n) * Math.PI / 180;
            return new PointF(cx + (float)(Math.Cos(a) * r * part), cy + (float)(Math.Sin(a) * r * part));
        }

        public override void plot(Graphics g)
        {
            int n = factors();
            // At least three spokes, so that the rings are polygons with an area.
            if (n < 3) n = Math.Max(n, 3);
            int r = (int)(radiusModifier * Math.Min(width, height) / 2), cx = x + width / 2, cy = y + height / 2;
            PointF[] outer = ring(n, 1, cx, cy, r);
            if (backStyle != null)
                using (Brush b = backStyle.getBrush())
                    if (drawCircle) g.FillEllipse(b, cx - r, cy - r, 2 * r, 2 * r); else g.FillPolygon(b, outer);
            using (Pen gp = gridStyle.getPen())
            using (Brush gb = new SolidBrush(gridFontColor))
                for (int t = 1; t <= ticks; t++)
                {
                    // Ring t of ticks sits at t/ticks of the radius; with 5 ticks the rings lie at
                    // 0.2, 0.4 and so on up to 1.
                    double part = (double)t / ticks;
                    int rr = (int)(r * part);
                    if (drawCircle) g.DrawEllipse(gp, cx - rr, cy - rr, 2 * rr, 2 * rr); else g.DrawPolygon(gp, ring(n, part, cx, cy, r));
                    // Ring labels use only factor 0's limits: with limits 0 and 50 and 5 ticks
                    // they read 10, 20, 30, 40 and 50.
                    double[] l = limits(0);
                    if (gridFont != null) g.DrawString(Math.Round(l[0] + (l[1] - l[0]) * part, 2).ToString(), gridFont, gb, cx + 2, cy - rr);
                }
            for (int f = 0; f < n; f++)
            {
                PointF e = outer[f];
                gridStyle.draw(g, cx, cy, (int)e.X, (int)e.Y);
                if (factorNames == null || f >= factorNames.Length || factorFont == null) continue;
                Color fc = (factorColors != null && f < factorColors.Length) ? factorColors[f] : factorColor;
                SizeF sz = g.MeasureString(factorNames[f], factorFont);
                // Factor names are centred a tenth of the radius beyond the outer ring.
                PointF at = spoke(f, n, 1.1, cx, cy, r);
                using (Brush b = new SolidBrush(fc)) g.DrawString(factorNames[f], factorFont, b, at.X - sz.Width / 2, at.Y - sz.Height / 2);
            }
            if (border != null) using (Pen bp = border.getPen())
                    if (drawCircle) g.DrawEllipse(bp, cx - r, cy - r, 2 * r, 2 * r); else g.DrawPolygon(bp, outer);
            for (int i = 0; i < getSeriesCount(); i++) plotSerie(g, (LineDataSerie)getSerie(i), n, cx, cy, r);
        }

        private PointF[] ring(int n, double part, int cx, int cy, int r)
        {
            PointF[] p = new PointF[n];
            for (int f = 0; f < n; f++) p[f] = spoke(f, n, part, cx, cy, r);
            return p;
        }

        private void plotSerie(Graphics g, LineDataSerie s, int n, int cx, int cy, int r)
        {
            s.hotAreas.removeAllElements();
            PointF[] p = new PointF[s.size()];
            for (int f = 0; f < s.size(); f++)
            {
                double[] l = limits(f);
                // A null value is placed at the factor's min.
                double v = s.values[f] == null ? l[0] : s.values[f].value;
                // A value's share of its factor's range sets its distance: min 0, max 50 and value
                // 20 give 0.4 of the radius. Equal limits put the point at the centre, and values
                // beyond the max fall outside the outer ring.
                p[f] = spoke(f, n, l[1] == l[0] ? 0 : (v - l[0]) / (l[1] - l[0]), cx, cy, r);
            }
            // A serie with fewer than two values draws nothing and is left with no hot areas.
            if (p.Length < 2) return;
            if (s.fillStyle != null) using (Brush b = s.fillStyle.getBrush()) g.FillPolygon(b, p);
            if (s.style != null) using (Pen pen = s.style.getPen()) g.DrawPolygon(pen, p);
            int h = pointSize / 2;
            for (int f = 0; f < p.Length; f++)
            {
                int px = (int)Math.Round(p[f].X), py = (int)Math.Round(p[f].Y);
                // For its colour and its label, a null value counts as 0.
                double v = s.values[f] == null ? 0 : s.values[f].value;
                Color pc = s.pointColor;
                bool colored = pointColors != null && pointColorScale != null;
                if (colored)
                {
                    // k counts the thresholds at or below v: with scale 10 and 20 and three
                    // colours, 5 picks the first colour, 15 the second and 25 the third; k is
                    // clamped to the last colour.
                    int k = 0;
                    while (k < pointColorScale.Length && v >= pointColorScale[k]) k++;
                    pc = pointColors[Math.Min(k, pointColors.Length - 1)];
                }
                if (s.drawPoint || colored) using (Brush b = new SolidBrush(pc)) g.FillEllipse(b, px - h, py - h, pointSize, pointSize);
                s.drawValue(g, f, v, px, py - h);
                s.hotAreas.addElement(Polygon.rectangle(px - h, py - h, pointSize, pointSize));
            }
        }
    }
}
