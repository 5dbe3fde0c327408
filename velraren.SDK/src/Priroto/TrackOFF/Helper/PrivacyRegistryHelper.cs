/*
 * Writes and reads Windows registry values described by RegistryInfo entries. UpdateRegistries
 * picks Default, OnValue or OffValue for each entry, converts it to the entry's KeyType and sets
 * it. When the picked value is null, it deletes the value instead. ReadRegistryValues does the
 * reverse: it loads the current value into Default in the same form, so a later revert can write
 * it back unchanged. Only HKEY_CURRENT_USER and the 64-bit HKEY_LOCAL_MACHINE view are handled. In
 * UpdateRegistries any other root is skipped, and in ReadRegistryValues it gets a null Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using velraren.SDK.Helper;
using velraren.SDK.Model;
using Priroto.TrackOFF.Model;

namespace Priroto.TrackOFF.Helper
{
    public class PrivacyRegistryHelper
    {
        /// <summary>
        /// Update Registry
        /// </summary>
        /// <param name="registries"></param>
        /// <param name="isTurnOn"></param>
        ///  <param name="isRevert"></param>
        public void UpdateRegistries(List<RegistryInfo> registries, bool isTurnOn, bool isRevert = false)
        {
            try
            {
                // A null list does nothing. Each entry has its own try, so one failure does not
                // stop the others.
                foreach (var reg in registries ?? Enumerable.Empty<RegistryInfo>())
                {
                    try
                    {
                        RegistryKey key = null;

                        switch (reg.RootKey)
                        {
                            case RootKeys.HKEY_CURRENT_USER:
                                // CreateSubKey opens the key for writing and creates the path when
                                // it is missing, so the value can be set even when the key did not
                                // exist before.
                                key = Registry.CurrentUser.CreateSubKey(reg.Path);
                                break;
                            case RootKeys.HKEY_LOCAL_MACHINE:
                                // The 64-bit view is asked for explicitly, so a 32-bit process
                                // writes to the same HKLM location as a 64-bit one rather than a
                                // redirected one.
                                key =
                                    RegistryKey
                                        .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)?
                                        .CreateSubKey(reg.Path);
                                break;
                        }

                        // A root other than the two above leaves key null, and the entry is
                        // skipped.
                        if (key != null)
                        {
                            object value = null;

                            // isRevert outranks isTurnOn. It writes back the value that
                            // ReadRegistryValues captured.
                            if (isRevert)
                            {
                                value = reg.Default;
                            }
                            else
                            {
                                value = isTurnOn ? reg.OnValue : reg.OffValue;
                            }

                            // A null value means the value should not exist. Passing false makes
                            // DeleteValue not throw when the value is already absent. This is how
                            // a revert restores a value that ReadRegistryValues found missing.
                            if (value == null)
                            {
                                key?.DeleteValue(reg.Key, false);
                            }
                            else
                            {
                                // A KeyType not listed here writes nothing, but the key is still
                                // closed.
                                switch (reg.KeyType)
                                {
                                    case KeyTypes.REG_SZ:
                                        key?.SetValue(reg.Key, Convert.ToString(value), RegistryValueKind.String);
                                        break;
                                    case KeyTypes.REG_BINARY:
                                        // Binary values are kept as strings in RegistryInfo and
                                        // turned into bytes here. This is the reverse of
                                        // ByteArrayToString, which is used when reading.
                                        key?.SetValue(reg.Key, velraren.SDK.Helper.Helper.StringToByteArray(Convert.ToString(value)), RegistryValueKind.Binary);
                                        break;
                                    case KeyTypes.REG_DWORD:
                                        // Convert.ToInt32 throws for text that is not a number or
                                        // that falls outside the Int32 range. The entry's catch
                                        // logs it and the value is not written.
                                        key?.SetValue(reg.Key, Convert.ToInt32(value), RegistryValueKind.DWord);
                                        break;
                                    case KeyTypes.REG_QWORD:
                                        key?.SetValue(reg.Key, Convert.ToInt64(value), RegistryValueKind.QWord);
                                        break;
                                }
                            }
                            key.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.WriteLogEntries("PrivacyRegistryHelper => UpdateRegistries - reg in registries loop");
                    }

                }
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("PrivacyRegistryHelper => UpdateRegistries");
            }
        }

        /// <summary>
        /// Read Registry Value
        /// </summary>
        /// <param name="registryDetails"></param>
        public void ReadRegistryValues(List<RegistryInfo> registryDetails)
        {
            try
            {
                // Each entry is read in its own try, so one failure leaves the rest unaffected.
                foreach (var reg in registryDetails ?? Enumerable.Empty<RegistryInfo>())
                {
                    RegistryKey key = null;
                    try
                    {
                        switch (reg.RootKey)
                        {
                            case RootKeys.HKEY_CURRENT_USER:
                                // HKCU is opened read-only, and OpenSubKey returns null when the
                                // path does not exist, which leads to the null Default recorded
                                // below.
                                key = Registry.CurrentUser.OpenSubKey(reg.Path);
                                break;
                            case RootKeys.HKEY_LOCAL_MACHINE:
                                // The HKLM path is opened through CreateSubKey, which creates it
                                // when it is missing. Here key is therefore non-null, and a
                                // missing value is caught by the name check instead.
                                key =
                                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                        RegistryView.Registry64)?.CreateSubKey(reg.Path);
                                break;
                        }

                        if (key != null)
                        {
                            // The value name is matched without regard to case. A key with no
                            // values leaves valueExists false.
                            var valueExists = false;
                            var names = key.GetValueNames();
                            if (names != null && names.Any())
                            {
                                valueExists = names.Contains(reg.Key, StringComparer.OrdinalIgnoreCase);
                            }
                            if (!valueExists)
                            {
                                // A missing value is recorded as null, which UpdateRegistries
                                // turns into a delete on revert.
                                reg.Default = null;
                                key.Close();
                            }
                            else
                            {
                                try
                                {
                                    // GetValue returns the stored type, such as int for a DWORD,
                                    // long for a QWORD, string for REG_SZ and byte[] for binary.
                                    // The switch normalises it to the form UpdateRegistries
                                    // expects for the KeyType.
                                    reg.Default = key.GetValue(reg.Key);
                                    if (reg.Default != null)
                                    {
                                        switch (reg.KeyType)
                                        {
                                            case KeyTypes.REG_SZ:
                                                reg.Default = Convert.ToString(reg.Default);
                                                break;
                                            case KeyTypes.REG_BINARY:
                                                // The cast needs a byte[]. If the stored value is of
                                                // another kind, such as a string, it throws
                                                // InvalidCastException, which is handled below.
                                                reg.Default = velraren.SDK.Helper.Helper.ByteArrayToString((byte[])reg.Default);
                                                break;
                                            case KeyTypes.REG_DWORD:
                                                reg.Default = Convert.ToInt32(reg.Default);
                                                break;
                                            case KeyTypes.REG_QWORD:
                                                reg.Default = Convert.ToInt64(reg.Default);
                                                break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        // When conversion fails, Default usually keeps the raw
                                        // object that GetValue returned. The stored kind is turned
                                        // into a KeyTypes value and compared with the expected
                                        // KeyType, and the exception is logged only when the two
                                        // match. A mismatch, or a failure in this check, passes
                                        // silently.
                                        var received = velraren.SDK.Helper.Helper.GetEnumValueFromString<KeyTypes>(
                                            Convert.ToString(key.GetValueKind(reg.Key ?? "")));
                                        if (received == reg.KeyType)
                                        {
                                            ex.WriteLogEntries(
                                                "PrivacyRegistryHelper => ReadRegistryValues - Reading the value of present key");
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                            key.Close();
                        }
                        else
                        {
                            // An unknown root or a missing HKCU path records null, so a later
                            // revert deletes the value.
                            reg.Default = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.WriteLogEntries("PrivacyRegistryHelper => ReadRegistryValues - reg in registryDetails loop ");
                    }
                }
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("PrivacyRegistryHelper => ReadRegistryValues");
            }
        }
    }
}
