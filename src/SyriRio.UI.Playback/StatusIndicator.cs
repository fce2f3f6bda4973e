/*
 * Defines a two-valued Status and a 12-by-12 round Border that paints itself from it. The
 * StatusProperty change callback repaints on each change. The constructor paints once, because the
 * default Good raises no change callback.
 */
namespace SyriRio.UI.Playback
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public enum Status
    {
        Good,
        Bad
    }

    /// <summary>
    /// A small round light of the subtitle overlay: green while Good, red while Bad.
    /// </summary>
    public class StatusIndicator : Border
    {
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(nameof(Status), typeof(Status), typeof(StatusIndicator), new PropertyMetadata(Status.Good, (d, e) => ((StatusIndicator)d).ShowStatus()));

        public StatusIndicator()
        {
            Width = 12;
            Height = 12;
            // A corner radius of half the 12-unit size turns the square into a circle.
            CornerRadius = new CornerRadius(6);
            Margin = new Thickness(2);
            ShowStatus();
        }

        public Status Status
        {
            get => (Status)this.GetValue(StatusProperty);
            set => this.SetValue(StatusProperty, value);
        }

        void ShowStatus()
        {
            this.Background = this.Status == Status.Good ? Brushes.LimeGreen : Brushes.Red;
        }
    }
}
