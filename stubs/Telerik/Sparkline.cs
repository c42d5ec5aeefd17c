// Stand-in for the sparkline column and element of the grid control library
// (GridViewSparklineColumn, RadSparklineElement, SparkSeries). The maker's library cannot be had
// and no served package provides it. ExportToImage draws the series' points as a line with
// System.Drawing.
namespace Telerik.WinControls.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    public enum SparkSeriesType
    {
        Line
    }

    public delegate void SparklineElementExportingEventHandler(object sender, SparklineElementExportingEventArgs e);

    public class SparklineElementExportingEventArgs : EventArgs
    {
        public SparklineElementExportingEventArgs(GridViewRowInfo row, RadSparklineElement sparklineElement)
        {
            this.Row = row;
            this.SparklineElement = sparklineElement;
        }

        public GridViewRowInfo Row { get; private set; }

        public RadSparklineElement SparklineElement { get; private set; }
    }

    /// <summary>
    /// A column whose cells hold double[] values drawn as a sparkline.
    /// </summary>
    public class GridViewSparklineColumn : GridViewDataColumn
    {
        public GridViewSparklineColumn(string name)
            : base(name)
        {
        }

        public event SparklineElementExportingEventHandler SparklineElementExporting;

        public SparkSeriesType SeriesType { get; set; }

        public bool ShowMarkers { get; set; }

        public bool ShowHighPointIndicator { get; set; }

        public bool ShowLowPointIndicator { get; set; }

        public bool ShowFirstPointIndicator { get; set; }

        public bool ShowLastPointIndicator { get; set; }

        public bool ShowNegativePointIndicators { get; set; }

        public bool ShowTooltip { get; set; }

        public static SparkSeries CreateSparkSeries(SparkSeriesType seriesType)
        {
            return new SparkLineSeries();
        }

        public void RaiseOnSparklineElementExporting(object sender, SparklineElementExportingEventArgs e)
        {
            if (this.SparklineElementExporting != null)
            {
                this.SparklineElementExporting(sender, e);
            }
        }
    }

    public class SparkSeriesView
    {
        public bool ShowToolTip { get; set; }
    }

    public class SparkSeries
    {
        public SparkSeries()
        {
            this.DataPoints = new List<double[]>();
            this.View = new SparkSeriesView();
        }

        /// <summary>
        /// Each point's first value is drawn.
        /// </summary>
        public List<double[]> DataPoints { get; private set; }

        public SparkSeriesView View { get; private set; }

        public bool ShowHighPointIndicator { get; set; }

        public bool ShowLowPointIndicator { get; set; }

        public bool ShowFirstPointIndicator { get; set; }

        public bool ShowLastPointIndicator { get; set; }

        public bool ShowNegativePointIndicators { get; set; }
    }

    public class SparkLineSeries : SparkSeries
    {
        public bool ShowMarkers { get; set; }
    }

    public class RadSparklineElement : LightVisualElement
    {
        public SparkSeries Series { get; set; }

        /// <summary>
        /// Draws the series' points as a line across an image of the given size.
        /// </summary>
        public void ExportToImage(Stream stream, Size size, ImageFormat format)
        {
            // This stub draws only a plain line in ForeColor and ignores the marker and indicator
            // settings, unlike the library's sparkline, which draws them when they are switched
            // on.
            using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                List<double> values = this.Series.DataPoints.Select(point => point[0]).ToList();
                if (values.Count > 1)
                {
                    double min = values.Min();
                    double range = Math.Max(values.Max() - min, double.Epsilon);
                    PointF[] points = new PointF[values.Count];
                    for (int i = 0; i < values.Count; i++)
                    {
                        points[i] = new PointF(i * (size.Width - 1f) / (values.Count - 1), (float)((size.Height - 1) * (1 - ((values[i] - min) / range))));
                    }

                    using (Pen pen = new Pen(this.ForeColor))
                    {
                        graphics.DrawLines(pen, points);
                    }
                }

                bitmap.Save(stream, format);
            }
        }
    }
}
