/*
 * Stores item names and styles in two parallel lists filled by addItem and draws them in insertion
 * order. draw paints the background and four border lines, then, for each item, a symbol chosen by
 * its style's type with the name 20 pixels to its right.
 */
namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Legend of the series: per item a short line, a filled box or an image, then its name.*/
    public class Legend
    {
        public FillStyle background = null;
        public LineStyle border = null;
        public Color color = Color.Black;
        public Font font = new Font(new FontFamily("Arial"), 10.0f);
        public bool verticalLayout = true;
        public int x, y, width, height;

        private Vector names = new Vector();
        private Vector styles = new Vector();

        /** Adds an item; style is a LineStyle, a FillStyle or an Image.*/
        public void addItem(string name, object style)
        {
            names.addElement(name);
            styles.addElement(style);
        }

        public void draw(Graphics g)
        {
            if (background != null) background.draw(g, x, y, width, height);
            if (border != null)
            {
                border.draw(g, x, y, x + width, y);
                border.draw(g, x + width, y, x + width, y + height);
                border.draw(g, x + width, y + height, x, y + height);
                border.draw(g, x, y + height, x, y);
            }
            // Each row is the font height plus 4 pixels, and each symbol is centred vertically in
            // its row.
            int rowHeight = (int)font.GetHeight(g) + 4;
            int px = x + 4, py = y + 4;
            using (Brush b = new SolidBrush(color))
                for (int i = 0; i < names.size(); i++)
                {
                    string name = (string)names.elementAt(i);
                    object st = styles.elementAt(i);
                    int cy = py + rowHeight / 2;
                    // A style of none of the three types draws no symbol, but its name is still
                    // drawn.
                    if (st is LineStyle) ((LineStyle)st).draw(g, px, cy, px + 16, cy);
                    if (st is FillStyle) ((FillStyle)st).draw(g, px + 2, cy - 5, 12, 10);
                    if (st is Image) g.DrawImage((Image)st, px + 2, cy - 6, 12, 12);
                    g.DrawString(name, font, b, px + 20, py + 2);
                    if (verticalLayout) py += rowHeight;
                    else px += 30 + (int)g.MeasureString(name, font).Width;
                }
        }
    }
}
