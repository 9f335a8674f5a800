// Loads a parameters file, saves the chart as a PNG and prints its HTML image map.
using System;
using SELTANIA.RChart;

class Program
{
    static void Main(string[] args)
    {
        ChartLoader loader = new ChartLoader();
        loader.loadFromFile(args[0], true);
        Chart chart = loader.build(false, false);
        chart.saveToFile(args[1], "PNG");
        Console.WriteLine(loader.getHTMLImageMap("map"));
    }
}
