namespace SELTANIA.RChart
{
    using System;

    /** Maps values between min and max to pixels between screenMin and de (the far end that
        Chart sets, leaving the axis margin); a vertical scale grows upwards from screenMax.*/
    public class Scale
    {
        public double min = 0;
        public double max = 10;
        public int screenMin = 0;
        public int screenMax = 100;
        public int de = 100;
        /** Use the data's max (min) as it is instead of rounding it outwards.*/
        public bool exactMaxValue = false;
        public bool exactMinValue = false;
        /** Values that an automatic max/min is rounded to.*/
        public double[] preferred_MaxMin_values = null;
        /** Set by Axis for vertical axes.*/
        public bool vertical = false;

        /** Limits given by the parameters: each stays as given while the data lie inside it.*/
        public double givenMin = double.NaN, givenMax = double.NaN;

        private bool hasData = false;
        private double dataMin, dataMax;

        protected virtual double transform(double v) { return v; }
        protected virtual double inverse(double v) { return v; }

        public int getScreenCoord(double v)
        {
            double a = transform(min), b = transform(max);
            double f = (b == a) ? 0 : (transform(v) - a) / (b - a);
            double len = de - screenMin;
            if (vertical) return (int)Math.Round(screenMax - f * len);
            return (int)Math.Round(screenMin + f * len);
        }

        public double getValue(int screen)
        {
            double len = de - screenMin;
            if (len == 0) return min;
            double f = vertical ? (screenMax - screen) / len : (screen - screenMin) / len;
            double a = transform(min), b = transform(max);
            return inverse(a + f * (b - a));
        }

        /** Extends the automatic limits so that they hold v.*/
        public void include(double v)
        {
            if (double.IsNaN(v) || double.IsInfinity(v)) return;
            if (!hasData) { dataMin = v; dataMax = v; hasData = true; }
            if (v < dataMin) dataMin = v;
            if (v > dataMax) dataMax = v;
            computeLimits(dataMin, dataMax);
            if (givenMin <= dataMin) min = givenMin;
            if (givenMax >= dataMax) max = givenMax;
        }

        protected virtual void computeLimits(double lo, double hi)
        {
            double step = (hi - lo) > 0 ? Math.Pow(10, Math.Floor(Math.Log10(hi - lo)) - 1) : 1;
            min = exactMinValue ? lo : Math.Floor(lo / step) * step;
            max = exactMaxValue ? hi : Math.Ceiling(hi / step) * step;
            if (preferred_MaxMin_values != null)
            {
                double pmax = double.MaxValue, pmin = double.MinValue;
                foreach (double p in preferred_MaxMin_values)
                {
                    if (p >= hi && p < pmax) pmax = p;
                    if (p <= lo && p > pmin) pmin = p;
                }
                if (pmax != double.MaxValue) max = pmax;
                if (pmin != double.MinValue) min = pmin;
            }
            if (max == min) max = min + 1;
        }
    }
}
