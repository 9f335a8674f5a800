/*
 * Holds a single colour; getBrush returns a new brush for the caller to dispose, and draw disposes
 * the brush it creates after filling.
 */
namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Colour (with alpha) that fills rectangles and shapes.*/
    public class FillStyle
    {
        public Color color;

        public FillStyle(Color c) { color = c; }

        public Brush getBrush() { return new SolidBrush(color); }

        public void draw(Graphics g, int x, int y, int w, int h)
        {
            using (Brush b = getBrush()) g.FillRectangle(b, x, y, w, h);
        }
    }
}
