namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Serie of a bar chart: one bar per value, from its base to the value.*/
    public class BarDataSerie : DataSerie
    {
        public static int BORDER_LOWERED = 0;
        public static int BORDER_RAISED = 1;
        public static int BORDER_NO = 2;
        public static int BORDER_NORMAL = 3;

        public FillStyle style;
        /** Fill of the bars below their base.*/
        public FillStyle negativeStyle = null;
        /** One fill per bar, used instead of style.*/
        public FillStyle[] barStyles = null;
        public int borderType = BORDER_NORMAL;
        public LineStyle border = null;
        /** Start value of each bar, when it has its own.*/
        public RValue[] barsBase = null;

        public BarDataSerie(RValue[] v, FillStyle s) : base(v) { style = s; }

        public void addBarsBase(RValue[] b) { barsBase = b; }
    }
}
