/*
 * Layout panel that stacks its children along one axis. Each child gets a share of the panel's
 * length in proportion to its attached Weight, and each spans the full length of the other axis.
 * Measure offers every child its share and reports the whole available size when that size is
 * finite. Arrange then lays the shares end to end from the start of the panel. Both passes divide
 * by the same total that TotalChildWeight computes from the children's current weights.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SyriRio.UI.Playback
{
    /// <summary>
    /// Children are laid out in InternalChildren order, with no spacing inserted between them.
    /// </summary>
    public class WeightedPanel : Panel
    {
        /// <summary>
        /// Default weight 1 gives equal shares; changing a child's weight re-measures and re-arranges
        /// the parent.
        /// </summary>
        public static readonly DependencyProperty WeightProperty          = DependencyProperty.RegisterAttached( "Weight", typeof( double ), typeof( WeightedPanel ),
                                                                                                                new FrameworkPropertyMetadata( 1.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange ) );
        /// <summary>
        /// Vertical stacks children top to bottom and Horizontal stacks them left to right; the
        /// default is Vertical.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty     = DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( WeightedPanel ),
                                                                                                         new FrameworkPropertyMetadata( Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure ) );

        /// <summary>
        /// Attached-property accessors that are applied to the child elements, for example
        /// WeightedPanel.Weight="2" on a child in XAML.
        /// </summary>
        public static void   SetWeight( DependencyObject element, double value ) => element.SetValue( WeightProperty, value );
        public static double GetWeight( DependencyObject element )               => (double)element.GetValue( WeightProperty );

        public Orientation Orientation
        {
            get => (Orientation)GetValue( OrientationProperty );
            set => SetValue( OrientationProperty, value );
        }

        protected override Size MeasureOverride( Size availableSize )
        {
            var totalWeight = TotalChildWeight();

            // With no children, or with weights that sum to zero, the divisor is forced to 1 to
            // avoid dividing by zero. If every weight is zero, every share is then zero.
            if ( totalWeight == 0 )
            {
                totalWeight = 1;
            }

            // Negative lengths are clamped to zero. An infinite length stays infinite, so a child
            // with a positive weight is offered an infinite share on that axis.
            var x = Math.Max( availableSize.Width, 0 );
            var y = Math.Max( availableSize.Height, 0 );

            foreach ( UIElement child in InternalChildren )
            {
                var weight = GetWeight( child );
                if ( Orientation == Orientation.Vertical )
                {
                    // For example, weights 1 and 3 in a panel 400 high give shares of 1/4*400 =
                    // 100 and 3/4*400 = 300.
                    var height = weight / totalWeight * y;
                    child.Measure( new Size( x, height ) );
                }
                else
                {
                    var width = weight / totalWeight * x;
                    child.Measure( new Size( width, y ) );
                }
            }

            // Reports the full available size rather than the children's desired sizes, so the
            // panel always claims all the space it is offered. An infinite length (in a scroll
            // viewer or stack panel) cannot be claimed, so the children's desired size is reported
            // for it instead.
            var sizes  = InternalChildren.OfType<UIElement>().Select( child => child.DesiredSize ).ToList();
            // Along the stacking axis the children's desired sizes add up. Across it the largest
            // one wins, and DefaultIfEmpty gives 0 when there are no children.
            var desiredWidth  = Orientation == Orientation.Vertical ? sizes.Select( s => s.Width ).DefaultIfEmpty().Max() : sizes.Sum( s => s.Width );
            var desiredHeight = Orientation == Orientation.Vertical ? sizes.Sum( s => s.Height ) : sizes.Select( s => s.Height ).DefaultIfEmpty().Max();
            return new Size( double.IsInfinity( x ) ? desiredWidth : availableSize.Width, double.IsInfinity( y ) ? desiredHeight : availableSize.Height );
        }

        /// <summary>
        /// Shares are recomputed from finalSize, not from the measured size, so they can differ
        /// from what the children were offered during measure.
        /// </summary>
        protected override Size ArrangeOverride( Size finalSize )
        {
            var totalWeight = TotalChildWeight();

            if ( totalWeight == 0 )
            {
                totalWeight = 1;
            }

            // Running offset along the stacking axis, so each child starts where the previous one
            // ended and the shares tile the panel without overlap. For example, horizontal weights
            // 1 and 3 in a width of 200 place one child at x 0 with width 50 and the next at x 50
            // with width 150.
            var location = 0.0;
            var x = Math.Max( finalSize.Width, 0 );
            var y = Math.Max( finalSize.Height, 0 );

            foreach ( UIElement child in InternalChildren )
            {
                if ( Orientation == Orientation.Vertical )
                {
                    var height = GetWeight( child ) / totalWeight * y;
                    var rect   = new Rect( new Point( 0, location ), new Size( x, height ) );
                    child.Arrange( rect );
                    location += height;
                }
                else
                {
                    var width = GetWeight( child ) / totalWeight * x;
                    var rect  = new Rect( new Point( location, 0 ), new Size( width, y ) );
                    child.Arrange( rect );
                    location += width;
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Sums the weights of all children, including collapsed ones. A collapsed child therefore
        /// still takes its share, which leaves an empty gap of that size.
        /// </summary>
        private double TotalChildWeight() => InternalChildren.OfType<UIElement>().Sum( elem => GetWeight( elem ) );
    }
}
