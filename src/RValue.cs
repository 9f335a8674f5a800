namespace SELTANIA.RChart
{
    /** One data value; a null RValue in a serie is a gap.*/
    public class RValue
    {
        public double value;

        public RValue(double v) { value = v; }
    }
}
