/*
 * Turns a run of screen points into the point list that is actually stroked, chosen by the serie's
 * lineType. bSpline and naturalCubic evaluate each piece at segments+1 steps and skip the first
 * step of every piece after the first, so joints appear once. naturalCubic gets per-axis
 * curvatures from secondDerivatives and evaluates them with spline. Runs of fewer than three
 * points pass through unchanged, except for the least-squares line.
 */
namespace SELTANIA.RChart
{
    using System.Collections.Generic;
    using System.Drawing;

    /** Line plotter that draws B-splines, natural cubic splines through the points, or the
        least-squares line, each as straight pieces of `segments` steps.*/
    public class CurvePlotter : LinePlotter
    {
        public int segments = 24;

        protected override PointF[] curve(LineDataSerie s, List<PointF> p)
        {
            // The least-squares line works on a run of any length and returns only two points, one
            // at each end of the run.
            if (s.lineType == TYPE_LEAST_SQUARES_LINE) return leastSquares(p);
            if (p.Count < 3) return p.ToArray();
            if (s.lineType == TYPE_B_SPLINES) return bSpline(p);
            if (s.lineType == TYPE_CUBIC_NATURAL) return naturalCubic(p);
            return p.ToArray();
        }

        private PointF[] leastSquares(List<PointF> p)
        {
            double n = p.Count, sx = 0, sy = 0, sxx = 0, sxy = 0;
            foreach (PointF q in p) { sx += q.X; sy += q.Y; sxx += q.X * q.X; sxy += q.X * q.Y; }
            double d = n * sxx - sx * sx;
            // b is the slope and a the intercept of y = a + bx; with every x equal, d is 0 and the
            // line lies flat at the mean y. Example: (0,0), (1,2), (2,4) give d 6, b 2, a 0.
            double b = d == 0 ? 0 : (n * sxy - sx * sy) / d, a = (sy - b * sx) / n;
            float x0 = p[0].X, x1 = p[p.Count - 1].X;
            return new PointF[] { new PointF(x0, (float)(a + b * x0)), new PointF(x1, (float)(a + b * x1)) };
        }

        /** Uniform cubic B-spline with the end points repeated so that it starts and ends on them.*/
        private PointF[] bSpline(List<PointF> p)
        {
            List<PointF> c = new List<PointF>(p);
            // Tripling the first and last control points makes the curve start and end exactly on
            // them.
            c.Insert(0, p[0]); c.Insert(0, p[0]);
            c.Add(p[p.Count - 1]); c.Add(p[p.Count - 1]);
            List<PointF> r = new List<PointF>();
            // Each window of four control points yields one piece, so n points give n+1 pieces.
            for (int i = 0; i + 3 < c.Count; i++)
                for (int k = (i == 0 ? 0 : 1); k <= segments; k++)
                {
                    float t = (float)k / segments, it = 1 - t;
                    float b0 = it * it * it / 6, b1 = (3 * t * t * t - 6 * t * t + 4) / 6;
                    float b2 = (-3 * t * t * t + 3 * t * t + 3 * t + 1) / 6, b3 = t * t * t / 6;
                    r.Add(new PointF(b0 * c[i].X + b1 * c[i + 1].X + b2 * c[i + 2].X + b3 * c[i + 3].X,
                                     b0 * c[i].Y + b1 * c[i + 1].Y + b2 * c[i + 2].Y + b3 * c[i + 3].Y));
                }
            return r.ToArray();
        }

        /** Natural cubic spline through the points, parametric in the point index.*/
        private PointF[] naturalCubic(List<PointF> p)
        {
            int n = p.Count;
            float[] xs = new float[n], ys = new float[n];
            for (int i = 0; i < n; i++) { xs[i] = p[i].X; ys[i] = p[i].Y; }
            float[] mx = secondDerivatives(xs), my = secondDerivatives(ys);
            List<PointF> r = new List<PointF>();
            for (int i = 0; i < n - 1; i++)
                for (int k = (i == 0 ? 0 : 1); k <= segments; k++)
                {
                    float t = (float)k / segments;
                    r.Add(new PointF(spline(xs, mx, i, t), spline(ys, my, i, t)));
                }
            return r.ToArray();
        }

        private static float spline(float[] v, float[] m, int i, float t)
        {
            float a = 1 - t;
            // A linear blend of the two end values plus curvature terms weighted by the second
            // derivatives m.
            return a * v[i] + t * v[i + 1] + ((a * a * a - a) * m[i] + (t * t * t - t) * m[i + 1]) / 6;
        }

        /** Second derivatives at unit spacing with zero at both ends (tridiagonal solve).*/
        private static float[] secondDerivatives(float[] v)
        {
            int n = v.Length;
            float[] m = new float[n], c = new float[n], d = new float[n];
            // Forward sweep of the tridiagonal system m[i-1] + 4m[i] + m[i+1] = 6(v[i+1] - 2v[i] +
            // v[i-1]); m[0] and m[n-1] stay 0.
            for (int i = 1; i < n - 1; i++)
            {
                float rhs = 6 * (v[i + 1] - 2 * v[i] + v[i - 1]);
                float den = 4 - c[i - 1];
                c[i] = 1 / den;
                d[i] = (rhs - d[i - 1]) / den;
            }
            // Back substitution from the end recovers each m[i].
            for (int i = n - 2; i > 0; i--) m[i] = d[i] - c[i] * m[i + 1];
            return m;
        }
    }
}
