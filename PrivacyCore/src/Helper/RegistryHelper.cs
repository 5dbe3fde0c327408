/*
 * Holds two registry keys open for its lifetime: the product's HKCU key, opened writable and
 * created when missing, and a read-only HKLM key. Both HKLM paths are tried, starting with the one
 * chosen by the OS bitness. If neither opens or an exception occurs, the key stays null, and
 * GetHKLMKeyValue then returns null.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
namespace PrivacyCore.Helper
{
    public class RegistryHelper
    {
        private RegistryKey HKCU;

       
        private RegistryKey HKLMNonAdmin;

        private IProductPaths genericHelper;
        private bool is64Bit = true;
        public RegistryHelper(IProductPaths _genericHelper)
        {
            genericHelper = _genericHelper;
            HKCU = Registry.CurrentUser.OpenSubKey(genericHelper.GetHKCUPath(), true);
            if (HKCU == null)
            {
                // Reached only when the key could not be opened; CreateSubKey returns a writable
                // handle to the new key.
                HKCU = Registry.CurrentUser.CreateSubKey(genericHelper.GetHKCUPath());
            }
            is64Bit = Environment.Is64BitOperatingSystem;

            // A 64-bit OS tries the WOW6432Node path first and a 32-bit one the plain path; each
            // falls back to the other.
            if (is64Bit)
            {
                try
                {
                    HKLMNonAdmin = Registry.LocalMachine.OpenSubKey(genericHelper.GetHKLMWow64Path(), false);
                    if (HKLMNonAdmin == null)
                    {
                        HKLMNonAdmin = Registry.LocalMachine.OpenSubKey(genericHelper.GetHKLMPath(), false);
                    }
                }
                catch (Exception e)
                {
                    //Ignore failure during reading HKLM key
                }
            }
            else
            {
                try
                {
                    HKLMNonAdmin = Registry.LocalMachine.OpenSubKey(genericHelper.GetHKLMPath(), false);
                    if (HKLMNonAdmin == null)
                    {
                        HKLMNonAdmin = Registry.LocalMachine.OpenSubKey(genericHelper.GetHKLMWow64Path(), false);
                    }
                }
                catch (Exception e)
                {
                    //Ignore failure during reading HKLM key
                }
            }
           
        }


        public object GetHKCUKeyValue(string key)
        {
            return HKCU?.GetValue(key);
        }

        public void SaveHKCUKeyValue(string key, object value)
        {
            HKCU?.SetValue(key, value);
        }
        /// <summary>
        /// Replaces keyvalues with a new dictionary holding the same names and their HKCU values,
        /// null for absent ones. Because it is passed by ref, the caller sees the new dictionary;
        /// on an exception the caller's dictionary is left as it was.
        /// </summary>
        public void ReadMultipleHKCUKeys(ref Dictionary<string, object> keyvalues) {
            try
            {
                if (keyvalues != null)
                {
                    var newKeyValues = new Dictionary<string, object>();
                    foreach (var kv in keyvalues)
                    {
                        newKeyValues?.Add(kv.Key,HKCU?.GetValue(kv.Key));
                    }
                    keyvalues = newKeyValues;
                }
            }
            catch (Exception ignore) { }
           
        }

        public object GetHKLMKeyValue(string key)
        {
          
            // Null when neither HKLM path opened.
            return HKLMNonAdmin?.GetValue(key);
        }     
    }
}
