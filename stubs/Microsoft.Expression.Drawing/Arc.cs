// Stand-in for Expression Blend's Arc shape (Microsoft.Expression.Drawing, not served): a ring
// segment from StartAngle to EndAngle (degrees, clockwise, 0 at the top), ArcThickness thick,
// drawn inside the element's bounds.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(nameof(StartAngle), typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(nameof(EndAngle), typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(nameof(ArcThickness), typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double radius = Math.Min(ActualWidth, ActualHeight) / 2;
                if (radius <= 0)
                {
                    return Geometry.Empty;
                }
                var center = new Point(ActualWidth / 2, ActualHeight / 2);
                double start = Math.Min(StartAngle, EndAngle), end = Math.Max(StartAngle, EndAngle);
                // A sweep of 360 degrees or more is cut to 359.99, since an ArcSegment whose ends
                // coincide draws nothing, so a full ring keeps a hairline gap at its start, unlike
                // Blend's Arc, which draws a closed ring.
                if (end - start >= 360)
                {
                    end = start + 359.99;
                }
                double inner = Math.Max(0, radius - ArcThickness);
                bool large = end - start > 180;
                var figure = new PathFigure { StartPoint = PointAt(center, radius, start), IsClosed = true };
                figure.Segments.Add(new ArcSegment(PointAt(center, radius, end), new Size(radius, radius), 0, large, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(PointAt(center, inner, end), true));
                figure.Segments.Add(new ArcSegment(PointAt(center, inner, start), new Size(inner, inner), 0, large, SweepDirection.Counterclockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private static Point PointAt(Point center, double radius, double angle)
        {
            double rad = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(rad), center.Y - radius * Math.Cos(rad));
        }
    }
}
