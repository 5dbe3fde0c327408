/*
 * Value converters for XAML bindings, one-way unless noted. Several read the velrarenVersion
 * license state to produce a boolean or a label from the shared language dictionary. Two look up a
 * string resource by key and fall back to the key itself. InverseBooleanConverter negates a
 * nullable bool in both directions, and LanguageEnumToBoolConverter ties a checked state to an
 * enum by matching the enum's text against the parameter. Failures are logged with the converter
 * name and replaced by a fixed default instead of propagating.
 */
using System;
using System.Windows;
using System.Windows.Data;
using EnumHelper = dravoVik.ModelHelper.EnumHelper;
using velraren.SDK.Helper;
using static dravoVik.ModelHelper.Constants;

namespace dravoVik.Converter
{
    public class MultiEliteVersionToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // No values, or an unset first value, counts as FreeLimited. Otherwise values[0]
                // is unboxed as int, and anything that cannot be unboxed so, including null,
                // throws and gives false. A missing second value counts as 0.
                var licenseStatus = values.Length == 0
                        || values[0] == DependencyProperty.UnsetValue
                        ? (int)EnumHelper.velrarenVersion.FreeLimited
                        : (int)values[0];
                var trackerConfigCount = values.Length > 1
                    ? System.Convert.ToInt32(values[1])
                    : 0;
                var isObfuscationZero = System.Convert.ToString(parameter) == "Obfuscation"
                    ? trackerConfigCount >= 0
                    : trackerConfigCount > 0;

                // True when the status is Basic or the count test passed. For example, FreeLimited
                // with a count of 3 still gives true.
                return (licenseStatus == (int)EnumHelper.velrarenVersion.Basic ||
                        isObfuscationZero)
                        ? true
                        : false;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("MultiEliteVersionToBoolConverter => Convert");
                return false;
            } 
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "MultiEliteVersionToBoolConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }

    public class Enum2LocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    var key = System.Convert.ToString(value);
                    // TryFindResource searches the application's resources for the key. A missing
                    // key or a non-string resource returns the key text itself, and a null value
                    // gives an empty string.
                    var foundLocalization = Application.Current.TryFindResource(key) as string;
                    return foundLocalization ?? key;
                }
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("Enum2LocalizedStringConverter => Convert");
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "Enum2LocalizedStringConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }

    public class EnumVersionToLocalizedString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var versionLocalized = (EnumHelper.velrarenVersion) value;
                var versionValue = string.Empty;
                // Only three states have a label; any other value, such as Unlicensed, leaves the
                // empty string. A null value throws on the cast and also yields an empty string.
                switch (versionLocalized)
                {
                    case EnumHelper.velrarenVersion.Basic:
                        versionValue = System.Convert.ToString(Dictionary.LanguageDictionary["Premium"]);
                        break;
                    case EnumHelper.velrarenVersion.FreeUnlimited:
                        versionValue = System.Convert.ToString(Dictionary.LanguageDictionary["FreeTrial"]);
                        break;
                    case EnumHelper.velrarenVersion.FreeLimited:
                        versionValue = System.Convert.ToString(Dictionary.LanguageDictionary["TrialExpired"]);
                        break;
                }

                return versionValue;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("EnumVersionToLocalizedString => Convert");
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "EnumVersionToLocalizedString => ConvertBack");
            throw new NotImplementedException();
        }
    }

    public class FreemiumVersionToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // This test is inverted: true for every status except FreeUnlimited. Null is
                // treated as FreeLimited, so it gives true.
                var licenseStatus = value != null 
                    ? (int)(EnumHelper.velrarenVersion)value 
                    : (int)EnumHelper.velrarenVersion.FreeLimited;
        
                return licenseStatus == (int)EnumHelper.velrarenVersion.FreeUnlimited
                        ? false 
                        : true;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("FreemiumVersionToBoolConverter => Convert");
                // Errors default to true here, while the other license converters default to
                // false.
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "FreemiumVersionToBoolConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }

    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool? boolValue = (bool?)value;
                // Only an actual false yields true. Null gives false, and a non-bool value throws
                // on the cast and yields true from the catch.
                return boolValue.HasValue && !boolValue.Value;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("InverseBooleanConverter => Convert");
                return true;
            }           
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool? boolValue = value as bool?;
                // Write-back inverts as well, but keeps null as null, and the as cast turns any
                // non-bool into null. So for a null input Convert returns false while ConvertBack
                // returns null.
                return boolValue.HasValue ? (Nullable<bool>)!boolValue.Value : null;
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("InverseBooleanConverter => ConvertBack");
                return false;
            }            
        }
    }

    /// <summary>
    /// Performs the same lookup as Enum2LocalizedStringConverter. Having no access modifier, this
    /// class is internal to its assembly.
    /// </summary>
    class KeyToLocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    var key = System.Convert.ToString(value);
                    var foundLocalization = Application.Current.TryFindResource(key) as string;
                    return foundLocalization ?? key;
                }
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("KeyToLocalizedStringConverter => Convert");
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "KeyToLocalizedStringConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(Enum), typeof(bool))]
    public class LanguageEnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value or parameter gives false, so a button with no parameter is never
                // checked.
                if (value == null || parameter == null)
                {
                    return false;
                }

                var currentValue = value.ToString();
                var parameterValue = parameter.ToString();
                
                // Matching compares text case-insensitively. For example, the value English with
                // the parameter "english" gives true.
                return currentValue.Equals(
                    parameterValue, 
                    StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("LanguageEnumToBoolConverter => Convert");
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null)
                {
                    return null;
                }

                // The value must be a bool here; anything else throws, is logged and gives null.
                bool radioChecked = (bool) value;
                var parameterValue = parameter.ToString();

                if (radioChecked)
                {
                    // Only a checked state writes back: the parameter is parsed into the target
                    // enum. This Enum.Parse overload is case-sensitive, so here the parameter must
                    // match the member name's case, although Convert ignores case. An unchecked
                    // state returns null.
                    return Enum.Parse(targetType, parameterValue);
                }
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("LanguageEnumToBoolConverter => ConvertBack");
            }
            
            return null;
        }
    }
}
