/*
 * Holds a line's width, colour and dash type and turns them into GDI+ pens.
 */
namespace SELTANIA.RChart
{
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /** Width, colour and type (normal, dashed, dots) of a line.*/
    public class LineStyle
    {
        public static int LINE_NORMAL = 0;
        public static int LINE_DASHED = 1;
        public static int LINE_DOTS = 2;

        public int width = 1;
        public Color color = Color.Black;
        public int lineType = LINE_NORMAL;

        public LineStyle(int w, Color c, int t)
        {
            width = w;
            color = c;
            lineType = t;
        }

        /// <summary>
        /// Any lineType other than dashed or dots gives a solid pen; the caller must dispose the
        /// returned pen.
        /// </summary>
        public Pen getPen()
        {
            Pen p = new Pen(color, width);
            if (lineType == LINE_DASHED) p.DashStyle = DashStyle.Dash;
            if (lineType == LINE_DOTS) p.DashStyle = DashStyle.Dot;
            return p;
        }

        public void draw(Graphics g, int x1, int y1, int x2, int y2)
        {
            // The pen is disposed right after the single line is drawn.
            using (Pen p = getPen()) g.DrawLine(p, x1, y1, x2, y2);
        }
    }
}
