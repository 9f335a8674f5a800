namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Label of a vertical axis (Y or Y2), centred in its box (turned 90 degrees when vertical).*/
    public class VAxisLabel : HAxisLabel
    {
        public VAxisLabel(string t, Color c, Font f) : base(t, c, f) { }
    }
}
