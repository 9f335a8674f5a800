namespace SELTANIA.RChart
{
    using System.Drawing;

    /** Implemented by the library's caller; Chart.paint calls it after the series are drawn.*/
    public interface ChartListener
    {
        void paintUserExit(Chart c, Graphics g);
    }
}
