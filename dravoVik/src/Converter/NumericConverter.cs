/*
 * WPF value converters that turn bound data into display values: a guard for integers that are not
 * positive, a mapping from score to band, a switch from scheduler type to Visibility, and a
 * Visibility inverter. The binding engine calls each Convert once per value. Each Convert wraps
 * its work in try/catch, logs any failure, and returns a fallback instead of throwing. None of the
 * classes holds fields, so one instance can serve many bindings. ConvertBack is implemented only
 * by SchedulerVisibility and InvertedVisibilityConverter. The other two log and then throw
 * NotImplementedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using dravoVik.ModelHelper;
using Helper = velraren.SDK.Helper.Helper;

namespace dravoVik.Converter
{
    internal class NumericConverter
    {
        public NumericConverter()
        {
        }
    }

    /// <summary>
    /// Returns the string "0" for zero, negative or non-numeric input and otherwise passes the
    /// value through, so the bound display never shows a value below zero.
    /// </summary>
    public class LessThanZeroChecker : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var num = 0;
                var stringValue = System.Convert.ToString(value);
                if (!String.IsNullOrWhiteSpace(stringValue))
                {
                    // The parse result is not checked: on failure num stays 0, so "abc", "5.5" or
                    // a number above Int32.MaxValue all end up returning "0".
                    Int32.TryParse(stringValue, out num);
                }
                // Zero counts here too, so 0 and -3 both yield "0", while 7 falls through.
                if (num <= 0)
                {
                    return "0";
                }
            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "LessThanZeroChecker => Convert");
            }
            // Positive input comes back as the original object, not as a string, e.g. an int 7 is
            // returned as the int 7.
            return value;
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(),
                "LessThanZeroChecker => ConvertBack");
            // Throwing after the log means this converter supports only bindings that never write
            // back to the source.
            throw new NotImplementedException();
        }
    }



    /// <summary>
    /// Maps a numeric score to a PrivacyScore band: up to 30 is Low, 31 to 70 is Medium, above 70
    /// is High; e.g. 30 gives Low, 70 gives Medium and 71 gives High.
    /// </summary>
    public class PrivacyScoreConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // System.Convert.ToInt32 turns null into 0 (Low), rounds a double such as 70.6 to
                // 71 (High), and throws for text such as "abc", which the catch turns into an
                // empty object.
                var privacyScore = System.Convert.ToInt32(value);
                if (privacyScore <= 30)
                {
                    return EnumHelper.PrivacyScore.Low;
                }
                if (privacyScore > 30 && privacyScore <= 70)
                {
                    return EnumHelper.PrivacyScore.Medium;
                }
                if (privacyScore > 70)
                {
                    return EnumHelper.PrivacyScore.High;
                }
            }
            catch (Exception exc)
            {
                // Logs through ModelHelper.Helper rather than the aliased SDK Helper that the
                // other converters use, then returns a plain object instead of a band.
                ModelHelper.Helper.WriteLogEntries(exc, "PrivacyScoreConverter => Convert");
                return new object();
            }
            return new object();
        }


        public object ConvertBack(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            ModelHelper.Helper.WriteLogEntries(new NotImplementedException(),
                "PrivacyScoreConverter => ConvertBack"); throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Shows an element only for SchedulerType.Scheduled and maps Visible back to Scheduled, so a
    /// Visibility value can drive the scheduler type in both directions.
    /// </summary>
    public class SchedulerVisibility : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Null or a value of an unrelated type makes the cast throw, and the catch then
                // hides the element.
                return (SchedulerType)value == SchedulerType.Scheduled ? Visibility.Visible : Visibility.Collapsed;

            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "SchedulerVisibility => Convert");
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Picks by array position, not by enum value: Visible selects index 0 (Scheduled),
                // while Collapsed and Hidden both select index 1 (Manual).
                return new[] { SchedulerType.Scheduled, SchedulerType.Manual }.
                GetValue((Visibility)value == Visibility.Visible ? 0 : 1);
            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "SchedulerVisibility => ConvertBack");
                return SchedulerType.Manual;
            }
        }

        #endregion
    }

    /// <summary>
    /// Swaps Visible and Collapsed in both directions; Hidden also becomes Visible, so a Hidden
    /// value does not come back as Hidden.
    /// </summary>
    public class InvertedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                return ChangeVisibility(value);
            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "InvertedVisibilityConverter => Convert");
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Shared by Convert and ConvertBack; it catches its own cast failures, e.g. a null value,
        /// and answers Visible.
        /// </summary>
        private static object ChangeVisibility(object value)
        {
            try
            {
                return (Visibility)value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "InvertedVisibilityConverter => ChangeVisibility");
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return ChangeVisibility(value);

            }
            catch (Exception exc)
            {
                Helper.WriteLogEntries(exc, "InvertedVisibilityConverter => ConvertBack");
                return Visibility.Visible;
            }
        }
    }
}
