namespace SELTANIA.RChart
{
    using System.Collections;

    /** Hot area of a drawn point, bar or slice, in chart pixels.*/
    public class Polygon
    {
        private ArrayList xs = new ArrayList();
        private ArrayList ys = new ArrayList();

        public void addPoint(int x, int y) { xs.Add(x); ys.Add(y); }
        public int size() { return xs.Count; }
        public int getX(int i) { return (int)xs[i]; }
        public int getY(int i) { return (int)ys[i]; }

        /** Even-odd test of the point against the polygon's edges.*/
        public bool contains(int x, int y)
        {
            bool inside = false;
            for (int i = 0, j = size() - 1; i < size(); j = i++)
            {
                int xi = getX(i), yi = getY(i), xj = getX(j), yj = getY(j);
                if ((yi > y) != (yj > y) && x < (double)(xj - xi) * (y - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside;
        }

        /** Rectangle polygon, the hot area of points and bars.*/
        public static Polygon rectangle(int x, int y, int w, int h)
        {
            Polygon p = new Polygon();
            p.addPoint(x, y);
            p.addPoint(x + w, y);
            p.addPoint(x + w, y + h);
            p.addPoint(x, y + h);
            return p;
        }
    }
}
