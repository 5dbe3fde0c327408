/*
 * Three one-way converters turn a velrarenVersion license state into a bool for bindings. The
 * first is true for Basic only, the second for Basic or FreeUnlimited, and the third for
 * Unlicensed only. Each casts the bound object straight to the enum, so a value of another type
 * throws, is logged through the SDK helper and gives false. ConvertBack on all three logs a
 * NotImplementedException and then throws one.
 */
using System;
using System.Windows.Data;
using velraren.SDK.Helper;
using EnumHelper = dravoVik.ModelHelper.EnumHelper;

namespace dravoVik.Converter
{
    public class BasicVersionToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Null is treated as Unlicensed so it yields false; a value that is not the enum type
                // throws and also yields false.
                var licenseStatus = value != null ? (int) (EnumHelper.velrarenVersion) value : (int)EnumHelper.velrarenVersion.Unlicensed;
        
                // The comparison is done on the int values of the enum, so only a Basic status
                // returns true.
                return licenseStatus == (int)EnumHelper.velrarenVersion.Basic ? true : false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "BasicVersionToBoolConverter => Convert");
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The exception that is logged and the one that is thrown are two separate instances,
            // so the logged object is not the one the binding engine receives.
            Helper.WriteLogEntries(new NotImplementedException(), "BasicVersionToBoolConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }

    public class BasicUnlimitedVersionToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value cannot be unboxed to the enum, so it throws here and returns false
                // through the catch. FreeLimited and Unlicensed also give false.
                return (EnumHelper.velrarenVersion) value == EnumHelper.velrarenVersion.Basic || (EnumHelper.velrarenVersion) value == EnumHelper.velrarenVersion.FreeUnlimited ? true : false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "BasicUnlimitedVersionToBoolConverter => Convert");
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "BasicUnlimitedVersionToBoolConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// True only for Unlicensed; null throws on the cast and returns false, not true.
    /// </summary>
    public class UnlicensedVersionToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return (int) (EnumHelper.velrarenVersion) value == (int)EnumHelper.velrarenVersion.Unlicensed ? true : false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UnlicensedVersionToBoolConverter => Convert");
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Helper.WriteLogEntries(new NotImplementedException(), "UnlicensedVersionToBoolConverter => ConvertBack");
            throw new NotImplementedException();
        }
    }
}
