// Stand-in for the LiveCharts 0.9 core assembly (LiveCharts), which no registry here serves.
// It only holds what the program hands it (series, values, titles); nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>Values of one series, reached by index through the series' Values.</summary>
    public interface IChartValues : IList
    {
    }

    public class ChartValues<T> : ObservableCollection<T>, IChartValues
    {
        public ChartValues()
        {
        }

        public ChartValues(IEnumerable<T> values) : base(values)
        {
        }
    }

    /// <summary>One series of a chart.</summary>
    public interface ISeriesView
    {
        string Title { get; set; }
        IChartValues Values { get; set; }
    }

    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }

    /// <summary>The point handed to a series' LabelPoint.</summary>
    public class ChartPoint
    {
        public double Y { get; set; }
    }

    public enum PieLabelPosition
    {
        InsideSlice,
        OutsideSlice
    }

    public enum LegendLocation
    {
        None,
        Right
    }
}
