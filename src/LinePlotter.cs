/*
 * Draws each line serie in two passes. updateLimits widens the X scale to every x and the serie's
 * Y scale to every value, plus maxs, mins and closes, or value ± radius for bubbles. plotSerie
 * first gathers runs of consecutive non-null points, passes each run through the virtual curve
 * hook, fills it down to the baseline and strokes it. It then handles each point: the drop line,
 * the marks from drawMaxMin, the point, its image and its value, and finally adds a hot area.
 */
namespace SELTANIA.RChart
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /** Draws each serie as a line through its points (a null value breaks it), with the fill under
        it, points, values, and max-min bars, OHLC ticks, candlesticks or bubbles for
        MaxMinDataSerie.*/
    public class LinePlotter : Plotter
    {
        /// <summary>
        /// Values for MaxMinType; OHLC and candlestick apply only to series that have closes.
        /// </summary>
        public static int MM_NORMAL = 0;
        public static int MM_OHLC = 1;
        public static int MM_CANDLESTICK = 2;
        /// <summary>
        /// Values for a serie's lineType; this class strokes every type as straight segments, and
        /// CurvePlotter reads them.
        /// </summary>
        public static int TYPE_LINE = 0;
        public static int TYPE_B_SPLINES = 1;
        public static int TYPE_CUBIC_NATURAL = 2;
        public static int TYPE_LEAST_SQUARES_LINE = 3;

        public int pointSize = 6;
        public int MaxMinType = MM_NORMAL;

        protected override void updateLimits(DataSerie ds)
        {
            Scale ys = yScaleOf(ds);
            MaxMinDataSerie m = ds as MaxMinDataSerie;
            for (int i = 0; i < ds.size(); i++)
            {
                if (ds.values[i] == null) continue;
                double v = ds.values[i].value;
                include(XScale, ds.getX(i));
                include(ys, v);
                if (m == null) continue;
                RValue hi = MaxMinDataSerie.at(m.maxs, i), lo = MaxMinDataSerie.at(m.mins, i), c = MaxMinDataSerie.at(m.closes, i);
                // For bubbles the max value is a radius in value units, so the scale must hold
                // value ± radius.
                if (m.bubbleChart && hi != null) { include(ys, v + hi.value); include(ys, v - hi.value); continue; }
                if (hi != null) include(ys, hi.value);
                if (lo != null) include(ys, lo.value);
                if (c != null) include(ys, c.value);
            }
        }

        /** Points that the line goes through; CurvePlotter turns them into curves.*/
        protected virtual PointF[] curve(LineDataSerie s, List<PointF> points)
        {
            return points.ToArray();
        }

        protected override void plotSerie(Graphics g, DataSerie ds, int index)
        {
            LineDataSerie s = (LineDataSerie)ds;
            MaxMinDataSerie m = s as MaxMinDataSerie;
            Scale ys = yScaleOf(s);
            bool ohlc = m != null && m.closes != null && MaxMinType != MM_NORMAL;
            // Fills and drop lines end at zero clamped into the scale: 0 for -5..10, 2 for 2..10.
            int baseY = ys.getScreenCoord(Math.Max(ys.min, Math.Min(ys.max, 0)));
            List<PointF> run = new List<PointF>();
            // Going one past the end flushes the last run; a null value also flushes it, so a gap
            // breaks both the line and its fill.
            for (int i = 0; i <= s.size(); i++)
            {
                if (i < s.size() && s.values[i] != null)
                {
                    run.Add(new PointF(XScale.getScreenCoord(s.getX(i)), ys.getScreenCoord(s.values[i].value)));
                    continue;
                }
                // A lone point between gaps gets no line and no fill.
                if (run.Count > 1)
                {
                    PointF[] pts = curve(s, run);
                    if (s.fillStyle != null)
                    {
                        PointF[] area = new PointF[pts.Length + 2];
                        pts.CopyTo(area, 0);
                        // Closes the fill polygon down to the baseline under the last and the
                        // first point.
                        area[pts.Length] = new PointF(pts[pts.Length - 1].X, baseY);
                        area[pts.Length + 1] = new PointF(pts[0].X, baseY);
                        using (Brush b = s.fillStyle.getBrush()) g.FillPolygon(b, area);
                    }
                    // OHLC and bubble series draw no line between their points.
                    if (s.style != null && !ohlc && !(m != null && m.bubbleChart))
                        using (Pen p = s.style.getPen()) g.DrawLines(p, pts);
                }
                run.Clear();
            }
            // h is half the side of the default hot square and the lift of the value label, at
            // least 3 pixels.
            int h = Math.Max(pointSize / 2, 3);
            for (int i = 0; i < s.size(); i++)
            {
                if (s.values[i] == null) continue;
                int px = XScale.getScreenCoord(s.getX(i)), py = ys.getScreenCoord(s.values[i].value);
                if (s.vstyle != null) s.vstyle.draw(g, px, py, px, baseY);
                // Max-min series may supply their own hot area; otherwise a 2h square around the
                // point is used.
                Polygon hot = (m != null) ? drawMaxMin(g, m, i, px, py, ys, ohlc) : null;
                if (s.drawPoint)
                    using (Brush b = new SolidBrush(s.pointColor)) g.FillEllipse(b, px - pointSize / 2, py - pointSize / 2, pointSize, pointSize);
                if (s.pointImage != null)
                    g.DrawImage(s.pointImage, px - s.pointImage.Width / 2, py - s.pointImage.Height / 2);
                s.drawValue(g, i, s.values[i].value, px, py - h);
                s.hotAreas.addElement(hot ?? Polygon.rectangle(px - h, py - h, 2 * h, 2 * h));
            }
        }

        /** Draws the max-min bar, OHLC tick, candlestick or bubble of point i; returns its hot area.*/
        private Polygon drawMaxMin(Graphics g, MaxMinDataSerie m, int i, int px, int py, Scale ys, bool ohlc)
        {
            RValue hi = MaxMinDataSerie.at(m.maxs, i), lo = MaxMinDataSerie.at(m.mins, i), c = MaxMinDataSerie.at(m.closes, i);
            int w = m.openCloseWidth, hw = w / 2;
            if (m.bubbleChart)
            {
                if (hi == null) return null;
                // Bubble radius in pixels is the screen distance between the value and value plus
                // radius.
                int r = Math.Abs(ys.getScreenCoord(m.values[i].value + hi.value) - py);
                // Uses the line colour, or maxminStyle's colour when the serie has no line style.
                Color bc = m.style != null ? m.style.color : m.maxminStyle.color;
                if (m.fillBubble) using (Brush b = new SolidBrush(bc)) g.FillEllipse(b, px - r, py - r, 2 * r, 2 * r);
                using (Pen p = new Pen(bc)) g.DrawEllipse(p, px - r, py - r, 2 * r, 2 * r);
                return Polygon.rectangle(px - r, py - r, 2 * r, 2 * r);
            }
            int yh = hi != null ? ys.getScreenCoord(hi.value) : py, yl = lo != null ? ys.getScreenCoord(lo.value) : py;
            // Without OHLC mode or a close, only the vertical max-min bar with optional end caps
            // is drawn, and null keeps the default hot square.
            if (!ohlc || c == null)
            {
                m.maxminStyle.draw(g, px, yh, px, yl);
                if (m.drawLineEnd)
                {
                    m.maxminStyle.draw(g, px - hw, yh, px + hw, yh);
                    m.maxminStyle.draw(g, px - hw, yl, px + hw, yl);
                }
                return null;
            }
            int yc = ys.getScreenCoord(c.value);
            // The serie's value acts as the open (the left tick sits at py), so a close at or
            // above it counts as positive.
            Color col = c.value >= m.values[i].value ? m.positiveValueColor : m.negativeValueColor;
            LineStyle ls = new LineStyle(m.maxminStyle.width, col, LineStyle.LINE_NORMAL);
            ls.draw(g, px, yh, px, yl);
            int top = Math.Min(py, yc);
            if (MaxMinType == MM_CANDLESTICK)
            {
                // The body is at least 1 pixel high so an equal open and close still shows.
                using (Brush b = new SolidBrush(col)) g.FillRectangle(b, px - hw, top, w, Math.Max(1, Math.Abs(py - yc)));
            }
            else
            {
                ls.draw(g, px - hw, py, px, py);
                ls.draw(g, px, yc, px + hw, yc);
            }
            // The hot area spans the whole mark, from the highest to the lowest of open, close,
            // max and min.
            int t = Math.Min(top, Math.Min(yh, yl)), bt = Math.Max(Math.Max(py, yc), Math.Max(yh, yl));
            return Polygon.rectangle(px - hw, t, w, bt - t);
        }
    }
}
