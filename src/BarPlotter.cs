/*
 * Lays out and paints the bars of every serie. updateLimits widens the category scale around each
 * x and the value scale to each bar's ends; range computes those ends, adding the same-signed
 * values of the other series at that index when cumulative. plotSerie splits each category's width
 * among the series, or gives one full-width slot to every serie when stacked or eventChart. It
 * then draws the fill through the overridable drawBar, the border and the value label, and adds
 * each rectangle to the serie's hot areas.
 */
namespace SELTANIA.RChart
{
    using System;
    using System.Drawing;

    /** Bars of each serie grouped by category, side by side, stacked when cumulative, overlapped
        when eventChart; vertical or horizontal.*/
    public class BarPlotter : Plotter
    {
        /** The first bar touches the axis: the category scale starts half a bar before it.*/
        public bool barAtAxis = false;
        /// <summary>
        /// When true, each bar stacks on the bars of the other series at the same index.
        /// </summary>
        public bool cumulative = false;
        /** Stacks the series in reverse order, the last serie on the base.*/
        public bool cumulativeBackwardsCompatible = false;
        /** Every serie takes the whole group: bars from their start to their end value.*/
        public bool eventChart = false;
        public bool verticalBars = true;
        /// <summary>
        /// Start value of every bar that has no barsBase entry of its own.
        /// </summary>
        public double barsBase = 0;
        /** When cumulative, the labels show the stacked total.*/
        public bool summedLabels = true;
        /** Bar width in pixels; 0 shares the group among the series.*/
        public int barWidth = 0;
        public int interBarSpace = 0;
        /** Part of a category left between groups.*/
        public double InterGroupSpace = 0.2;

        /// <summary>
        /// Vertical bars spread categories along X and values along Y; horizontal bars swap the
        /// two.
        /// </summary>
        private Scale categoryScale() { return verticalBars ? XScale : YScale; }

        private Scale valueScale(DataSerie s) { return verticalBars ? yScaleOf(s) : XScale; }

        protected override void updateLimits(DataSerie added)
        {
            // Example: x values 0..4 with pad 1 give a category scale of -1..5; barAtAxis pads by
            // 0.5 instead, giving -0.5..4.5.
            double pad = barAtAxis ? 0.5 : 1;
            for (int j = 0; j < getSeriesCount(); j++)
            {
                DataSerie ds = getSerie(j);
                // Stacked ends depend on every serie, so when cumulative each call includes all
                // series again; otherwise only the one just added.
                if (ds != added && !cumulative) continue;
                for (int i = 0; i < ds.size(); i++)
                {
                    if (ds.values[i] == null) continue;
                    include(categoryScale(), ds.getX(i) - pad);
                    include(categoryScale(), ds.getX(i) + pad);
                    double[] r = range(ds, i);
                    include(valueScale(ds), r[0]);
                    include(valueScale(ds), r[1]);
                }
            }
        }

        private int indexOf(DataSerie s)
        {
            for (int j = 0; j < getSeriesCount(); j++) if (getSerie(j) == s) return j;
            // A serie not found counts as coming after all the others.
            return getSeriesCount();
        }

        /** Start and end value of bar i of the serie, stacked on the series before it when cumulative.*/
        private double[] range(DataSerie s, int i)
        {
            double v = s.values[i].value;
            BarDataSerie b = s as BarDataSerie;
            // A serie's own barsBase entry replaces the plotter's barsBase for that bar.
            RValue own = (b != null && b.barsBase != null && i < b.barsBase.Length) ? b.barsBase[i] : null;
            double start = own != null ? own.value : barsBase;
            if (cumulative)
            {
                int me = indexOf(s);
                for (int j = 0; j < getSeriesCount(); j++)
                {
                    // Stacks on the series before this one, or on those after it when
                    // cumulativeBackwardsCompatible, adding only values of the same sign. Example:
                    // series 3, -2 and 4 at one index; the third bar runs from 3 to 7.
                    if (cumulativeBackwardsCompatible ? j <= me : j >= me) continue;
                    DataSerie o = getSerie(j);
                    if (i < o.size() && o.values[i] != null && (o.values[i].value >= 0) == (v >= 0)) start += o.values[i].value;
                }
                return new double[] { start, start + v };
            }
            // Without stacking, a bar runs from its start to its own value.
            return new double[] { start, v };
        }

        protected override void plotSerie(Graphics g, DataSerie ds, int index)
        {
            BarDataSerie s = (BarDataSerie)ds;
            Scale cs = categoryScale(), vs = valueScale(s);
            bool shared = cumulative || eventChart;
            // k is the number of bar slots in each category and slot is this serie's place among
            // them.
            int k = shared ? 1 : getSeriesCount(), slot = shared ? 0 : index;
            // Example: 100 px per category, InterGroupSpace 0.2, 3 series, interBarSpace 2 gives
            // unit 80, bw (80-4)/3 ≈ 25.3 and total 80.
            double unit = Math.Abs(cs.getScreenCoord(1) - cs.getScreenCoord(0)) * (1 - InterGroupSpace);
            double bw = barWidth > 0 ? barWidth : Math.Max(1, (unit - interBarSpace * (k - 1)) / k);
            double total = bw * k + interBarSpace * (k - 1);
            for (int i = 0; i < s.size(); i++)
            {
                if (s.values[i] == null) continue;
                double[] r = range(s, i);
                // The group is centred on the category's coordinate, then shifted right by this
                // serie's slot.
                int a = (int)Math.Round(cs.getScreenCoord(s.getX(i)) - total / 2 + slot * (bw + interBarSpace));
                int v0 = vs.getScreenCoord(r[0]), v1 = vs.getScreenCoord(r[1]);
                // Min and Abs keep the rectangle's size positive whichever direction the value
                // scale runs.
                Rectangle rect = verticalBars
                    ? new Rectangle(a, Math.Min(v0, v1), (int)bw, Math.Abs(v1 - v0))
                    : new Rectangle(Math.Min(v0, v1), a, Math.Abs(v1 - v0), (int)bw);
                FillStyle f = (s.barStyles != null && i < s.barStyles.Length) ? s.barStyles[i] : s.style;
                // Bars whose end lies below their start take negativeStyle when it is set.
                if (r[1] < r[0] && s.negativeStyle != null) f = s.negativeStyle;
                drawBar(g, rect, f);
                drawBorder(g, s, rect);
                // When stacked with summedLabels, the label shows the stack's end value rather
                // than the serie's own value.
                double label = (cumulative && summedLabels) ? r[1] : s.values[i].value;
                // The label sits above the top of an upward bar or below the bottom of a downward
                // one; horizontal bars get it beside the bar's end.
                if (verticalBars) s.drawValue(g, i, label, rect.X + rect.Width / 2, r[1] < r[0] ? rect.Bottom + 16 : rect.Y);
                else s.drawValue(g, i, label, r[1] < r[0] ? rect.X - 20 : rect.Right + 20, rect.Y + rect.Height / 2 + 8);
                s.hotAreas.addElement(Polygon.rectangle(rect.X, rect.Y, rect.Width, rect.Height));
            }
        }

        protected virtual void drawBar(Graphics g, Rectangle r, FillStyle f)
        {
            if (f != null) f.draw(g, r.X, r.Y, r.Width, r.Height);
        }

        private void drawBorder(Graphics g, BarDataSerie s, Rectangle r)
        {
            if (s.borderType == BarDataSerie.BORDER_NO) return;
            if (s.borderType == BarDataSerie.BORDER_NORMAL)
            {
                if (s.border != null) using (Pen p = s.border.getPen()) g.DrawRectangle(p, r);
                return;
            }
            // Raised borders are light on the left and top and dark on the right and bottom;
            // BORDER_LOWERED swaps the two colours.
            Color light = Color.White, dark = Color.DimGray;
            if (s.borderType == BarDataSerie.BORDER_LOWERED) { light = Color.DimGray; dark = Color.White; }
            using (Pen l = new Pen(light), d = new Pen(dark))
            {
                g.DrawLine(l, r.X, r.Bottom, r.X, r.Y);
                g.DrawLine(l, r.X, r.Y, r.Right, r.Y);
                g.DrawLine(d, r.Right, r.Y, r.Right, r.Bottom);
                g.DrawLine(d, r.Right, r.Bottom, r.X, r.Bottom);
            }
        }
    }
}
