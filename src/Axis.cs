/*
 * Works out the tick values of one axis over its Scale and paints the axis in two passes. getTicks
 * builds the list of ticks, marking each as big or small, and newTick labels it from tickLabels or
 * from formatValue and wrap. Both draw and drawTop call getTicks again on every paint. draw paints
 * grid lines at big ticks and, when the other axis's scale spans zero, the line at zero with
 * optional tick marks across it. drawTop paints the axis line, tick marks and labels, shifted by
 * offsetAxis and limited to the window given by x, y and z; both passes return at once while plot
 * is null.
 */
namespace SELTANIA.RChart
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /** Horizontal or vertical axis over a Scale: line, ticks, labels, grid and the line at zero.
        draw paints the grid and the zero line in the plot's virtual area; drawTop paints the axis
        line, ticks and labels in the visible window, moved by offsetAxis.*/
    public class Axis
    {
        /// <summary>
        /// Orientation codes passed to the constructor; VERTICAL also marks the scale as vertical.
        /// </summary>
        public static int HORIZONTAL = 0;
        public static int VERTICAL = 1;
        /// <summary>
        /// Modes for ceroAxis: no line at zero, the line alone, or the line with tick marks across
        /// it.
        /// </summary>
        public static int CEROAXIS_LINE = 0;
        public static int CEROAXIS_NO = 1;
        public static int CEROAXIS_SCALE = 2;

        public int orientation;
        public Scale scale;
        public Plotter plot;
        /// <summary>
        /// In drawTop a horizontal axis covers x to x+z and a vertical one y to y+z; ticks outside
        /// that span are skipped.
        /// </summary>
        public int x, y, u, z, width, height;
        public bool xscaleOnTop = false;
        public bool rightAxis = false;
        /// <summary>
        /// Pixels subtracted from each tick's screen coordinate in drawTop, so the ticks and labels
        /// move with a shifted plot.
        /// </summary>
        public int offsetAxis = 0;

        /// <summary>
        /// When above zero, the interval is the scale range divided by this count, raised to the
        /// first preferred interval at least that large.
        /// </summary>
        public int autoNumberOfTicks = 0;
        public double[] ticks_preferred_Interval = null;
        public bool startWithBigTick = false;
        public bool logarithmicIntervals = false;
        public bool axisFrame = false;
        public string dateLabelFormat = "dd-MMM-yyyy";
        public string dateStep = "d";
        public DateTime initialDate = DateTime.Today;
        public bool useDates = false;
        public int tickLabelLength = 1000;
        /// <summary>
        /// A tick is big when its value divided by the interval is a multiple of this (or its
        /// index, with startWithBigTick); 0 or less makes no tick big.
        /// </summary>
        public int bigTickInterval = 5;
        /// <summary>
        /// Gaps, counted in ticks, between successive big ticks, used in cycle; when set it
        /// overrides bigTickInterval.
        /// </summary>
        public int[] bigTickIntervalList = null;
        public double scaleTickInterval = 1;
        public int tickPixels = 3;
        public int bigTickPixels = 6;
        public bool bigTicksGrid = false;
        /// <summary>
        /// Labels picked by tick index; while set, formatValue labels no tick.
        /// </summary>
        public string[] tickLabels = null;
        public int ceroAxis;
        public LineStyle ceroAxisStyle = new LineStyle(1, Color.Black, LineStyle.LINE_NORMAL);
        public LineStyle style = new LineStyle(1, Color.Black, LineStyle.LINE_NORMAL);
        public LineStyle gridStyle = new LineStyle(1, Color.LightGray, LineStyle.LINE_DOTS);
        public Color DescColor = Color.Black;
        public Font DescFont = new Font(new FontFamily("Arial"), 9.0f);
        public bool IntegerScale = true;
        public string scaleLabelFormat = "";
        public bool tickAtBase = false;
        public bool verticalLabels = false;

        public Axis(int o, Scale s)
        {
            orientation = o;
            scale = s;
            s.vertical = (o == VERTICAL);
            // Horizontal axes start with the line at zero drawn, vertical ones without it.
            ceroAxis = (o == HORIZONTAL) ? CEROAXIS_LINE : CEROAXIS_NO;
        }

        /** One tick: its value, whether it is big and its label (null for none).*/
        public class Tick
        {
            public double value;
            public bool big;
            public string label;
        }

        public List<Tick> getTicks()
        {
            List<Tick> ticks = new List<Tick>();
            // Log ticks: each multiple m*p of each power p of the base inside the range, big at m
            // = 1. Example, base 10 over 5..300: 5..9, 10..90, 100..300, with 10 and 100 big.
            if (scale is LogScale || logarithmicIntervals)
            {
                int b = (scale is LogScale) ? ((LogScale)scale).scaleBase : 10;
                // A base below 2, or a range reaching zero or below, falls back to base 10; lo
                // keeps Math.Log away from zero and negatives.
                if (b < 2 || scale.min <= 0) b = 10;
                double lo = Math.Max(scale.min, 1e-300);
                // The relative 1e-9 margins keep ticks that sit exactly on min or max despite
                // rounding, and the 1000-tick cap bounds the loop.
                for (double p = Math.Pow(b, Math.Floor(Math.Log(lo) / Math.Log(b))); p <= scale.max * (1 + 1e-9) && ticks.Count < 1000; p *= b)
                    for (int m = 1; m < b; m++)
                        if (p * m >= scale.min * (1 - 1e-9) && p * m <= scale.max * (1 + 1e-9))
                            ticks.Add(newTick(p * m, m == 1, 0));
                return ticks;
            }
            double interval = scaleTickInterval;
            if (autoNumberOfTicks > 0)
            {
                // Example: range 0..97 with 10 ticks gives 9.7, and preferred {1, 2, 5, 10} lifts
                // it to 10; if no preferred value is large enough, 9.7 stays.
                interval = (scale.max - scale.min) / autoNumberOfTicks;
                if (ticks_preferred_Interval != null)
                    foreach (double p in ticks_preferred_Interval)
                        if (p >= interval) { interval = p; break; }
            }
            // A zero or negative interval, or more than 1000 steps, yields an empty list instead
            // of a runaway loop.
            if (interval <= 0 || (scale.max - scale.min) / interval > 1000) return ticks;
            // First multiple of the interval at or above min; the 1e-9 stops a min that already is
            // a multiple from being pushed one step up.
            double first = Math.Ceiling(scale.min / interval - 1e-9) * interval;
            int next = 0, li = 0;
            for (int k = 0; first + k * interval <= scale.max + interval * 1e-9; k++)
            {
                double v = first + k * interval;
                bool big;
                if (bigTickIntervalList != null && bigTickIntervalList.Length > 0)
                {
                    // next is the index of the next big tick, and each big tick adds the next gap
                    // from the list (at least 1). Example, list {2, 3}: big at k = 0, 2, 5, 7, 10.
                    big = (k == next);
                    if (big) next += Math.Max(1, bigTickIntervalList[li++ % bigTickIntervalList.Length]);
                }
                else if (bigTickInterval <= 0) big = false;
                else if (startWithBigTick) big = k % bigTickInterval == 0;
                else big = Math.Round(v / interval) % bigTickInterval == 0;
                // Index into tickLabels counts intervals from min, or from zero when min is
                // negative. Example: min 2, interval 1, value 5 gives index 3.
                int index = (int)Math.Round((v - Math.Max(scale.min, 0)) / interval);
                ticks.Add(newTick(v, big, index));
            }
            return ticks;
        }

        private Tick newTick(double v, bool big, int index)
        {
            Tick t = new Tick();
            t.value = v;
            t.big = big;
            if (tickLabels != null)
                t.label = (index >= 0 && index < tickLabels.Length && Math.Abs(v - Math.Round(v)) < 1e-9) ? tickLabels[index] : null;
            else if (big) t.label = formatValue(v);
            return t;
        }

        /** Label of a value: a date, the scaleLabelFormat, an integer or the plain number.*/
        public string formatValue(double v)
        {
            string s;
            if (useDates)
            {
                DateTime d = initialDate;
                // v counts dateStep units after initialDate; months and years are rounded to whole
                // units, and any unrecognised step is read as days.
                if (dateStep == "w") d = d.AddDays(7 * v);
                else if (dateStep == "m") d = d.AddMonths((int)Math.Round(v));
                else if (dateStep == "y") d = d.AddYears((int)Math.Round(v));
                else if (dateStep == "h") d = d.AddHours(v);
                else if (dateStep == "n") d = d.AddMinutes(v);
                else if (dateStep == "s") d = d.AddSeconds(v);
                else d = d.AddDays(v);
                s = d.ToString(dateLabelFormat);
            }
            else if (scaleLabelFormat != null && scaleLabelFormat.Length > 0)
                s = DataSerie.format(scaleLabelFormat, v);
            else if (IntegerScale) s = ((long)Math.Round(v)).ToString();
            else s = Math.Round(v, Chart.dnum).ToString();
            return wrap(s);
        }

        private string wrap(string s)
        {
            // 0 or less turns wrapping off. Otherwise the text breaks at spaces into lines of at
            // most tickLabelLength, though one word longer than the limit stays whole on its own
            // line.
            if (tickLabelLength <= 0 || s.Length <= tickLabelLength) return s;
            string r = "", line = "";
            foreach (string w in s.Split(' '))
            {
                // Example, limit 10, "first quarter sales": 5+1+7 = 13 exceeds 10, so the result
                // is "first\nquarter\nsales".
                if (line.Length > 0 && line.Length + 1 + w.Length > tickLabelLength) { r += line + "\n"; line = w; }
                else line = line.Length > 0 ? line + " " + w : w;
            }
            return r + line;
        }

        /** Grid lines at big ticks and the line at zero, in the plot's virtual area.*/
        public void draw(Graphics g, Axis other)
        {
            if (plot == null) return;
            // The grid and the line at zero span the whole plotter rectangle, not the window that
            // drawTop uses.
            int x1 = plot.x, y1 = plot.y, x2 = plot.x + plot.width, y2 = plot.y + plot.height;
            List<Tick> ticks = getTicks();
            if (bigTicksGrid && gridStyle != null)
                foreach (Tick t in ticks)
                {
                    if (!t.big) continue;
                    int p = scale.getScreenCoord(t.value);
                    if (orientation == HORIZONTAL) gridStyle.draw(g, p, y1, p, y2);
                    else gridStyle.draw(g, x1, p, x2, p);
                }
            // The line at zero is drawn only when the other axis's range strictly contains zero,
            // placed at that scale's screen coordinate of 0.
            if (ceroAxis == CEROAXIS_NO || other == null || !(other.scale.min < 0 && other.scale.max > 0)) return;
            int c = other.scale.getScreenCoord(0);
            if (orientation == HORIZONTAL) ceroAxisStyle.draw(g, x1, c, x2, c);
            else ceroAxisStyle.draw(g, c, y1, c, y2);
            if (ceroAxis == CEROAXIS_SCALE)
                foreach (Tick t in ticks)
                {
                    // In CEROAXIS_SCALE mode each tick mark reaches l pixels to both sides of the
                    // line at zero.
                    int p = scale.getScreenCoord(t.value), l = t.big ? bigTickPixels : tickPixels;
                    if (orientation == HORIZONTAL) style.draw(g, p, c - l, p, c + l);
                    else style.draw(g, c - l, p, c + l, p);
                }
        }

        /** Axis line, ticks and labels in the visible window.*/
        public void drawTop(Graphics g, Axis other)
        {
            if (plot == null) return;
            bool horizontal = orientation == HORIZONTAL;
            // flip sends tick marks and labels toward negative coordinates: upward for an axis at
            // the top, leftward for a vertical axis unless rightAxis.
            bool flip = horizontal ? xscaleOnTop : !rightAxis;
            int line, far;
            if (horizontal)
            {
                // The plotter's depth is subtracted from y; realPlotterHeight sets where the
                // bottom line lies.
                int top = plot.y - plot.depth, bottom = plot.y - plot.depth + plot.realPlotterHeight;
                line = xscaleOnTop ? top : bottom;
                far = xscaleOnTop ? bottom : top;
                style.draw(g, x, line, x + z, line);
                if (axisFrame) style.draw(g, x, far, x + z, far);
            }
            else
            {
                // The right edge uses the smaller of width and realPlotterWidth.
                int left = plot.x, right = plot.x + Math.Min(plot.width, plot.realPlotterWidth);
                line = rightAxis ? right : left;
                far = rightAxis ? left : right;
                style.draw(g, line, y, line, y + z);
                if (axisFrame) style.draw(g, far, y, far, y + z);
            }
            int dir = flip ? -1 : 1;
            StringFormat sf = new StringFormat();
            // Labels are centred along the axis and aligned at the edge facing it, so the text
            // grows away from the axis line.
            sf.Alignment = horizontal ? StringAlignment.Center : (flip ? StringAlignment.Far : StringAlignment.Near);
            sf.LineAlignment = horizontal ? (flip ? StringAlignment.Far : StringAlignment.Near) : StringAlignment.Center;
            using (Brush b = new SolidBrush(DescColor))
                foreach (Tick t in getTicks())
                {
                    int p = scale.getScreenCoord(t.value) - offsetAxis;
                    if (horizontal ? (p < x || p > x + z) : (p < y || p > y + z)) continue;
                    int l = t.big ? bigTickPixels : tickPixels;
                    int from = tickAtBase ? line - l : line, to = line + dir * l;
                    if (horizontal) style.draw(g, p, from, p, to);
                    else style.draw(g, from, p, to, p);
                    if (t.label == null || DescFont == null) continue;
                    // Labels start two pixels beyond the end of the tick mark.
                    int at = line + dir * (l + 2);
                    if (horizontal && verticalLabels)
                    {
                        // Moves the origin to the label point and turns it -90 degrees so the text
                        // runs upward; Save and Restore put back the previous transform before the
                        // next tick.
                        System.Drawing.Drawing2D.GraphicsState st = g.Save();
                        g.TranslateTransform(p, at);
                        g.RotateTransform(-90);
                        StringFormat vf = new StringFormat();
                        // After the turn, Far ends the text at the origin, so it hangs below a
                        // bottom axis; Near starts it there, so it rises above a top axis.
                        vf.Alignment = flip ? StringAlignment.Near : StringAlignment.Far;
                        vf.LineAlignment = StringAlignment.Center;
                        g.DrawString(t.label, DescFont, b, 0, 0, vf);
                        g.Restore(st);
                    }
                    else if (horizontal) g.DrawString(t.label, DescFont, b, p, at, sf);
                    else g.DrawString(t.label, DescFont, b, at, p, sf);
                }
        }
    }
}
