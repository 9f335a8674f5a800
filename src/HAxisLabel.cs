namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Label of the horizontal axis, centred in its box (turned 90 degrees when vertical).*/
    public class HAxisLabel
    {
        public string text;
        public Color color;
        public Font font;
        public bool vertical = false;
        public int x, y, width, height;

        public HAxisLabel(string t, Color c, Font f)
        {
            text = t;
            color = c;
            font = f;
        }

        public void draw(Graphics g)
        {
            Title.drawText(g, text, font, color, x, y, width, height, vertical);
        }
    }
}
