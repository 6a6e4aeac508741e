using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Ixvira.SmartRevit.Views.Controls
{
    /// <summary>
    /// Arc-shaped progress indicator, drawn clockwise from the top as Value goes from 0 to 100.
    /// </summary>
    public class CircularProgress : Shape
    {
        public static readonly DependencyProperty ValueProperty;

        private static FrameworkPropertyMetadata valueMetadata;

        static CircularProgress()
        {
            // Coercion keeps every stored value within 0 to 99.999.
            valueMetadata = new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceValue);

            ValueProperty =
                DependencyProperty.Register(
                    "Value",
                    typeof(double),
                    typeof(CircularProgress),
                    valueMetadata);

            var greenBrush = new SolidColorBrush(Color.FromArgb(255, 6, 176, 37));
            greenBrush.Freeze();

            StrokeProperty.OverrideMetadata(
                typeof(CircularProgress),
                new FrameworkPropertyMetadata(greenBrush));

            FillProperty.OverrideMetadata(
                typeof(CircularProgress),
                new FrameworkPropertyMetadata(Brushes.Transparent));


            StrokeThicknessProperty.OverrideMetadata(
                typeof(CircularProgress),
                new FrameworkPropertyMetadata(10.0));
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static object CoerceValue(DependencyObject depObj, object baseVal)
        {
            var d = (double)baseVal;

            // Kept just below 100 because a full circle would put the arc's end point on its
            // start, and an arc between equal points draws nothing.
            d = Math.Min(d, 99.999);
            d = Math.Max(d, 0);

            return d;
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var startAngle = 90.0;
                // Angles are in degrees, with 90 at the top. Example: Value 25 gives endAngle 0,
                // which is the right-hand point, a quarter turn clockwise.
                var endAngle = 90.0 - Value / 100 * 360;

                // Size is reduced by the stroke thickness so the stroke stays inside the bounds;
                // below that size the radius is clamped to 0.
                var w = Math.Max(0, RenderSize.Width - StrokeThickness);
                var h = Math.Max(0, RenderSize.Height - StrokeThickness);

                var x0 = ((w / 2.0) * Math.Cos(startAngle * Math.PI / 180.0));
                var y0 = ((h / 2.0) * Math.Sin(startAngle * Math.PI / 180.0));

                var x1 = ((w / 2.0) * Math.Cos(endAngle * Math.PI / 180.0));
                var y1 = ((h / 2.0) * Math.Sin(endAngle * Math.PI / 180.0));

                var streamGeometry = new StreamGeometry();

                using (var context = streamGeometry.Open())
                {
                    // The Y values are subtracted because screen Y points downward while the sine
                    // values point upward.
                    context.BeginFigure(new Point(RenderSize.Width / 2.0 + x0, RenderSize.Height / 2.0 - y0), true,
                        false);
                    // The large-arc flag is set past half a turn; for example Value 60 spans 216
                    // degrees.
                    context.ArcTo(new Point(RenderSize.Width / 2.0 + x1, RenderSize.Height / 2.0 - y1), new Size(w / 2.0, h / 2.0), 0,
                        startAngle - endAngle > 180,
                        SweepDirection.Clockwise, true, false);
                }

                return streamGeometry;
            }
        }
    }
}
