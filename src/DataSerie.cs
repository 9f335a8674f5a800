namespace SELTANIA.RChart
{
    using System;
    using System.Drawing;

    /** Values of one serie with their name, labels and the hot areas of its last plot.*/
    public class DataSerie
    {
        public string name = "";
        public RValue[] values;
        public RValue[] datax = null;
        public bool secondYAxis = false;
        public string valueFormat = "{0:F2}";
        public string[] dataLabels = null;
        /** Polygons of the drawn points, bars or slices, rebuilt on each plot.*/
        public Vector hotAreas = new Vector();
        /** Font of the values drawn beside the points; no values are drawn while it is null.*/
        public Font valueFont = null;
        public Color valueColor = Color.Black;

        public DataSerie(RValue[] v) { values = v ?? new RValue[0]; }

        public void setDatax(RValue[] x) { datax = x; }

        public int size() { return values.Length; }

        /** X value of point i: its datax, or firstX() plus its index.*/
        public double getX(int i)
        {
            if (datax != null && i < datax.Length && datax[i] != null) return datax[i].value;
            return firstX() + i;
        }

        /** X value of the first point when the serie has no datax.*/
        protected virtual int firstX() { return 0; }

        /** Text of point i: its data label, or the value formatted by valueFormat.*/
        public string getLabel(int i, double v)
        {
            if (dataLabels != null && i < dataLabels.Length) return dataLabels[i];
            return format(valueFormat, v);
        }

        /** A composite format ("{0:F2} kg") or a number format ("0.00") applied to v.*/
        public static string format(string fmt, double v)
        {
            return fmt.IndexOf("{") >= 0 ? String.Format(fmt, v) : v.ToString(fmt);
        }

        /** Draws the text of point i centred above (x, y).*/
        public void drawValue(Graphics g, int i, double v, int px, int py)
        {
            if (valueFont == null) return;
            string t = getLabel(i, v);
            SizeF sz = g.MeasureString(t, valueFont);
            using (Brush b = new SolidBrush(valueColor))
                g.DrawString(t, valueFont, b, px - sz.Width / 2, py - sz.Height - 2);
        }
    }
}
