/*
 * Maps values on a logarithmic scale and rounds automatic limits out to powers of the base.
 */
namespace SELTANIA.RChart
{
    using System;

    /** Logarithmic scale of base scaleBase; automatic limits are powers of the base.*/
    public class LogScale : Scale
    {
        public int scaleBase = 10;

        public LogScale() { min = 1; max = 100; }

        protected override double transform(double v)
        {
            // Non-positive values are clamped so that the log stays finite.
            if (v <= 0) v = double.Epsilon;
            return Math.Log(v) / Math.Log(scaleBase);
        }

        protected override double inverse(double v) { return Math.Pow(scaleBase, v); }

        protected override void computeLimits(double lo, double hi)
        {
            if (lo <= 0) lo = 1;
            if (hi <= 0) hi = 1;
            // With base 10, data from 3 to 250 give limits 1 and 1000; the 1e-9 absorbs rounding
            // error in the log of exact powers.
            min = exactMinValue ? lo : Math.Pow(scaleBase, Math.Floor(transform(lo) + 1e-9));
            max = exactMaxValue ? hi : Math.Pow(scaleBase, Math.Ceiling(transform(hi) - 1e-9));
            if (max <= min) max = min * scaleBase;
        }
    }
}
