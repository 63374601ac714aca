// Stand-in for the LiveCharts chart library (not served here): only the members the settings
// program names. The pie chart is a plain WinForms control that draws nothing; its series are
// kept, not rendered.
using System.Collections.Generic;

namespace LiveCharts
{
    public class ChartPoint
    {
        public double Y { get; set; }
        public double Participation { get; set; }
    }

    public interface IChartValues
    {
    }

    public enum LegendLocation
    {
        None, Top, Bottom, Left, Right
    }

    public class SeriesCollection : List<Wpf.Series>
    {
    }
}

namespace LiveCharts.Configurations
{
    // The settings program imports this namespace and uses nothing from it.
    internal static class Placeholder
    {
    }
}

namespace LiveCharts.Wpf
{
    public class Series
    {
        public System.Windows.Media.Brush Fill { get; set; }
        public IChartValues Values { get; set; }
        public bool DataLabels { get; set; }
        public double FontSize { get; set; }
        public string Title { get; set; }
    }

    public class DefaultTooltip
    {
        public double BulletSize { get; set; }
    }
}

namespace LiveCharts.WinForms
{
    public class PieChart : System.Windows.Forms.Control
    {
        public SeriesCollection Series { get; set; }
        public LegendLocation LegendLocation { get; set; }
        public object DataTooltip { get; set; } = new Wpf.DefaultTooltip();
    }
}
