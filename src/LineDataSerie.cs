namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Serie of a line, curve, 3D line or radar chart.*/
    public class LineDataSerie : DataSerie
    {
        /** X value of the first point when the serie has no datax.*/
        public static int startingXValue = 0;
        public LineStyle style;
        /** Style of the vertical line from each point down to the X axis.*/
        public LineStyle vstyle = null;
        public int lineType = 0;
        /** Fill of the area under the line.*/
        public FillStyle fillStyle = null;
        public Color pointColor = Color.Black;
        public bool drawPoint = false;
        public Image pointImage = null;

        public LineDataSerie(RValue[] v, LineStyle s) : base(v) { style = s; }

        protected override int firstX() { return startingXValue; }
    }
}
