namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Serie of a pie chart: one slice per value with its fill, exploded flag and label.*/
    public class PieDataSerie : DataSerie
    {
        public FillStyle[] styles;
        public bool[] exploded;
        public string[] labels;
        /** Labels show each slice's share in percent.*/
        public bool drawPercentages = true;
        /** Distance of the labels from the centre, as a part of the radius.*/
        public double textDistanceToCenter = 1.2;

        public PieDataSerie(RValue[] v, FillStyle[] s, bool[] e, string[] l) : base(v)
        {
            styles = s;
            exploded = e;
            labels = l;
            valueFont = new Font(new FontFamily("Arial"), 9.0f);
        }
    }
}
