// Stand-in for the LiveCharts 0.9 WPF assembly (LiveCharts.Wpf), which no registry here serves.
// A chart library is a renderer: these charts are WPF elements that hold the series, values,
// titles and axes the program hands them and draw nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    public abstract class Chart : Control
    {
        public SeriesCollection Series { get; set; } = new SeriesCollection();
        public LegendLocation LegendLocation { get; set; }
    }

    public class PieChart : Chart
    {
    }

    public class CartesianChart : Chart
    {
        public ObservableCollection<Axis> AxisX { get; set; } = new ObservableCollection<Axis>();
    }

    public class Axis
    {
        public string Title { get; set; }
        public IList<string> Labels { get; set; }
    }

    public abstract class Series : ISeriesView
    {
        public string Title { get; set; }
        public IChartValues Values { get; set; }
        public Brush Fill { get; set; }
    }

    public class PieSeries : Series
    {
        public bool DataLabels { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public PieLabelPosition LabelPosition { get; set; }
    }

    public class ColumnSeries : Series
    {
    }

    public class LineSeries : Series
    {
        public double LineSmoothness { get; set; }
        public double StrokeThickness { get; set; }
        public Geometry PointGeometry { get; set; }
        public Brush Stroke { get; set; }
    }
}
