namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Bar plotter whose bars have a top and a side face, half the plotter's depth deep (the
        whole depth when fullDepth).*/
    public class BarPlotter3D : BarPlotter
    {
        public bool fullDepth = false;

        protected override void drawBar(Graphics g, Rectangle r, FillStyle f)
        {
            base.drawBar(g, r, f);
            if (f == null) return;
            int d = fullDepth ? depth : depth / 2;
            Point[] top = { new Point(r.X, r.Y), new Point(r.X + d, r.Y - d), new Point(r.Right + d, r.Y - d), new Point(r.Right, r.Y) };
            Point[] side = { new Point(r.Right, r.Y), new Point(r.Right + d, r.Y - d), new Point(r.Right + d, r.Bottom - d), new Point(r.Right, r.Bottom) };
            Color c = f.color;
            using (Brush b = new SolidBrush(Color.FromArgb(c.A, c.R * 3 / 4, c.G * 3 / 4, c.B * 3 / 4))) g.FillPolygon(b, top);
            using (Brush b = new SolidBrush(Color.FromArgb(c.A, c.R / 2, c.G / 2, c.B / 2))) g.FillPolygon(b, side);
        }
    }
}
