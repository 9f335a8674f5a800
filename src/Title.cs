/*
 * Draws the chart title and offers a static helper that centres text in a box, either horizontally
 * or turned 90 degrees.
 */
namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Title of the chart, drawn centred in the box that Chart's layout gives it.*/
    public class Title
    {
        public string text;
        public Font font = new Font(new FontFamily("Arial"), 14.0f, FontStyle.Bold);
        public Color color = Color.Black;
        public int x, y, width, height;

        public Title(string t) { text = t; }

        public void draw(Graphics g)
        {
            drawText(g, text, font, color, x, y, width, height, false);
        }

        /** Draws text centred in a box, turned 90 degrees when vertical.*/
        public static void drawText(Graphics g, string text, Font font, Color color, int x, int y, int w, int h, bool vertical)
        {
            // Null or empty text, or no font, draws nothing.
            if (text == null || text.Length == 0 || font == null) return;
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            using (Brush b = new SolidBrush(color))
            {
                if (!vertical)
                {
                    g.DrawString(text, font, b, new RectangleF(x, y, w, h), sf);
                    return;
                }
                System.Drawing.Drawing2D.GraphicsState st = g.Save();
                // The origin moves to the box centre and turns -90 degrees, so the text reads from
                // bottom to top.
                g.TranslateTransform(x + w / 2f, y + h / 2f);
                g.RotateTransform(-90);
                // After the turn the box's width and height swap: a 20 by 200 box becomes a layout
                // rectangle 200 by 20 starting at -100, -10.
                g.DrawString(text, font, b, new RectangleF(-h / 2f, -w / 2f, h, w), sf);
                g.Restore(st);
            }
        }
    }
}
