/*
 * A user control whose look is driven by five dependency properties that bindings or styles can
 * set: three brushes and two integer progress values. ValueToAngleConverter maps a progress value
 * on a 0 to 100 scale to a needle angle between -144 and 144 degrees, and maps an angle back to a
 * value. Construction failures are logged instead of thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using velraren.SDK.Helper;

namespace dravoVik.CustomControl
{
    /// <summary>
    /// Interaction logic for CircularIndicator.xaml
    /// </summary>
    public partial class CircularIndicator : UserControl
    {
        /// <summary>
        /// These are registered without metadata, so the brushes default to null and the ints to 0,
        /// with no change callback or validation.
        /// </summary>
        public static readonly DependencyProperty IndicatorBrushProperty = DependencyProperty.Register("IndicatorBrush", typeof(Brush), typeof(CircularIndicator));
        public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(CircularIndicator));
        public static readonly DependencyProperty ProgressBorderBrushProperty = DependencyProperty.Register("ProgressBorderBrush", typeof(Brush), typeof(CircularIndicator));
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(int), typeof(CircularIndicator));
        public static readonly DependencyProperty ProgressStartValueProperty = DependencyProperty.Register("ProgressStartValue", typeof(int), typeof(CircularIndicator));

        public Brush IndicatorBrush
        {
            get { return (Brush)GetValue(IndicatorBrushProperty); }
            set { SetValue(IndicatorBrushProperty, value); }
        }
        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }

        public Brush ProgressBorderBrush
        {
            get { return (Brush)GetValue(ProgressBorderBrushProperty); }
            set { SetValue(ProgressBorderBrushProperty, value); }
        }

        public int ProgressValue
        {
            get { return (int)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        public int ProgressStartValue
        {
            get { return (int)GetValue(ProgressStartValueProperty); }
            set { SetValue(ProgressStartValueProperty, value); }
        }       

        public CircularIndicator()
        {
            try
            {
                // A failure in InitializeComponent is logged and swallowed rather than thrown to
                // whoever creates the control.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("CircularIndicator");
            }
        }
    }
    /// <summary>
    /// Convert value to angle (to rotate needle)
    /// </summary>
    [ValueConversion(typeof(int), typeof(double))]
    public class ValueToAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                int val = 0;

                // Null or an empty value keeps val at 0, giving -144. A boxed value that is not an
                // int throws on the cast.
                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(value)))
                {
                    val = (int)value;
                }

                // A linear map across 288 degrees centred on zero: 0 gives -144, 25 gives -72, 50
                // gives 0 and 100 gives 144. Values outside 0 to 100 are not clamped, so 120 gives
                // 201.6.
                return val / 100.00 * 288 - 144;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("ValueToAngleConverter => Convert");
                return (int)value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The inverse of Convert: 144 gives 100, 0 gives 50 and -144 gives 0. The result
                // is a double.
                return (double)value / 288 * 100 + 50;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("ValueToAngleConverter => ConvertBack");
                return (double)value;
            }
        }
    }
}
