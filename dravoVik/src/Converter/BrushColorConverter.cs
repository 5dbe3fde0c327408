/*
 * Maps a numeric rating to one of three solid brushes for a binding. 0 to 4 gets #0CB754 and 5 to
 * 9 gets #FFC107. Every other value, and any value whose conversion throws, falls through to
 * #F5203E. ConvertBack only logs and throws, so the binding must be one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using velraren.SDK.Helper;

namespace dravoVik.Converter
{
    public class BrushColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Convert.ToInt32 turns null into 0, which gets the first brush. It rounds a
                // fractional number, so 4.6 becomes 5 and gets the second brush. Text that is not
                // a number throws and ends with the last brush.
                var Rating = System.Convert.ToInt32(value);
                if (Rating >= 0 && Rating <= 4)
                {
                    return (SolidColorBrush)new BrushConverter().ConvertFrom("#0CB754");
                }
                if (Rating > 4 && Rating <= 9)
                {
                    return (SolidColorBrush)new BrushConverter().ConvertFrom("#FFC107");
                }
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("BrushColorConverter => Convert");
            }
            return (SolidColorBrush)new BrushConverter().ConvertFrom("#F5203E");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "BrushColorConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }
}
