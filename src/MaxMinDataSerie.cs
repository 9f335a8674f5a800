namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Line serie with a max and min per point (max-min bars or bubbles), or with open (the
        values), close, high and low per point for OHLC and candlestick charts.*/
    public class MaxMinDataSerie : LineDataSerie
    {
        public RValue[] closes = null;
        public RValue[] maxs = null;
        public RValue[] mins = null;
        /** Small horizontal ends on the max-min bars.*/
        public bool drawLineEnd = false;
        public LineStyle maxminStyle = new LineStyle(1, Color.Black, LineStyle.LINE_NORMAL);
        /** Draw each point as a bubble whose radius is its max value.*/
        public bool bubbleChart = false;
        public bool fillBubble = false;
        public Color positiveValueColor = Color.Green;
        public Color negativeValueColor = Color.Red;
        public int openCloseWidth = 7;

        public MaxMinDataSerie(RValue[] v, LineStyle s) : base(v, s) { }

        public MaxMinDataSerie(RValue[] v, RValue[] c, RValue[] mx, RValue[] mn, LineStyle s) : base(v, s)
        {
            closes = c;
            setMaxMinValues(mx, mn);
        }

        public void setMaxMinValues(RValue[] mx, RValue[] mn)
        {
            maxs = mx;
            mins = mn;
        }

        public static RValue at(RValue[] a, int i)
        {
            return (a != null && i < a.Length) ? a[i] : null;
        }
    }
}
