namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Base of every plotter: the shared scales, the rectangle that Chart's layout gives it and
        its series. Adding a serie extends the scales to its data unless fixedLimits is set.*/
    public class Plotter
    {
        public Scale XScale = null;
        public Scale YScale = null;
        public Scale Y2Scale = null;
        public int x, y, width, height;
        public int realPlotterWidth, realPlotterHeight;
        public int depth = 0;
        public FillStyle back = null;
        public bool fixedLimits = false;
        public Vector Series = new Vector();

        /** Number of axes the plotter needs: 2 for X and Y.*/
        public virtual int getNeedsAxis() { return 2; }

        public virtual bool getCombinable() { return true; }

        public void plotBackground(Graphics g, int w, int h, int offX, int offY)
        {
            if (back != null) back.draw(g, x, y - depth, w + depth, h + depth);
        }

        /** Draws every serie; each rebuilds its hot areas.*/
        public virtual void plot(Graphics g)
        {
            for (int i = 0; i < getSeriesCount(); i++)
            {
                getSerie(i).hotAreas.removeAllElements();
                plotSerie(g, getSerie(i), i);
            }
        }

        protected virtual void plotSerie(Graphics g, DataSerie s, int index) { }

        public void addSerie(DataSerie s)
        {
            Series.addElement(s);
            if (!fixedLimits) updateLimits(s);
        }

        /** Extends the scales so that they hold the serie's data.*/
        protected virtual void updateLimits(DataSerie s) { }

        public int getSeriesCount() { return Series.size(); }

        public DataSerie getSerie(int i) { return (DataSerie)Series.elementAt(i); }

        /** The Y scale of a serie: Y2Scale when it is on the second Y axis.*/
        protected Scale yScaleOf(DataSerie s)
        {
            return (s.secondYAxis && Y2Scale != null) ? Y2Scale : YScale;
        }

        protected static void include(Scale sc, double v)
        {
            if (sc != null) sc.include(v);
        }
    }
}
