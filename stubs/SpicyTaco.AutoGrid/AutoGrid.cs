// Stands in for SpicyTaco.AutoGrid's AutoGrid panel: a Grid whose Columns and Rows are given as
// comma-separated lengths ("*,Auto", "2*", "100") and whose children fill the cells in order, row
// by row.
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AutoGrid
{
    /// <summary>
    /// Unlike the real AutoGrid, this stub has no Orientation, ChildMargin, RowCount or ColumnCount
    /// properties, so children are always placed row by row.
    /// </summary>
    public class AutoGrid : Grid
    {
        static readonly GridLengthConverter LengthConverter = new GridLengthConverter();

        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
            "Columns", typeof(string), typeof(AutoGrid), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, OnColumnsChanged));

        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register(
            "Rows", typeof(string), typeof(AutoGrid), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, OnRowsChanged));

        public string Columns
        {
            get => (string)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public string Rows
        {
            get => (string)GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        static GridLength[] ParseLengths(string lengths)
        {
            return lengths.Split(',')
                          .Where(x => !string.IsNullOrWhiteSpace(x))
                          .Select(x => (GridLength)LengthConverter.ConvertFromInvariantString(x.Trim()))
                          .ToArray();
        }

        static void OnColumnsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = (AutoGrid)sender;
            grid.ColumnDefinitions.Clear();
            foreach (var length in ParseLengths((string)args.NewValue))
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
            }
        }

        static void OnRowsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var grid = (AutoGrid)sender;
            grid.RowDefinitions.Clear();
            foreach (var length in ParseLengths((string)args.NewValue))
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = length });
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Each child takes the next cell; a grid without columns counts as one column.
            var columns = System.Math.Max(ColumnDefinitions.Count, 1);
            var index = 0;
            foreach (UIElement child in Children)
            {
                SetColumn(child, index % columns);
                SetRow(child, index / columns);
                index++;
            }
            return base.MeasureOverride(constraint);
        }
    }
}
