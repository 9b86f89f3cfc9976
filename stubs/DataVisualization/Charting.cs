// Plain stand-in of the chart controls of System.Windows.Controls.DataVisualization.Toolkit,
// which no registry serves: only what SettingsWindow uses. It holds the axes and series it is
// given and draws nothing.
using System.Collections;
using System.Collections.ObjectModel;

namespace System.Windows.Controls.DataVisualization.Charting
{
  public enum AxisOrientation
  {
    X,
    Y
  }

  public class LinearAxis
  {
    public AxisOrientation Orientation { get; set; }

    public object Title { get; set; }
  }

  public class LineSeries
  {
    public string DependentValuePath { get; set; }

    public string IndependentValuePath { get; set; }

    public IEnumerable ItemsSource { get; set; }
  }

  public class Chart : Control
  {
    public Collection<LinearAxis> Axes { get; } = new Collection<LinearAxis>();

    public Collection<LineSeries> Series { get; } = new Collection<LineSeries>();
  }
}
