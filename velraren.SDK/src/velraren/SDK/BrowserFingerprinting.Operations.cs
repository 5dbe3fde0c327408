/*
 * Provides the SDK's public operations for masking browser fingerprints, clearing browser data,
 * restoring defaults, reading and pruning history records, and starting or stopping the filter
 * process. Each public method follows one pattern: it validates input, does the work, and then
 * records an outcome through UpdateCodeAndDescription, so callers read the bool or list result
 * together with that shared status. Most of them also reset the shared status first.
 * Single-browser masking goes through a public wrapper that calls a private overload with font
 * masking on and then writes one change record. The batch path calls the per-browser overloads
 * with false, masks fonts once, and writes one record for the whole batch. Restore methods undo
 * one browser and reset fonts only when configuration shows no browser still has changes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using velraren.ModelHelper;
using velraren.SDK.Enum;
using velraren.SDK.Model;

namespace velraren.SDK
{
    /// <summary>
    /// Class for Managing fingerprint of installed brwosers
    /// </summary>
    public partial class BrowserFingerprinting : IBrowserFingerprinting
    {
        #region Class Methodss
        /// <summary>
        /// Obfuscate IE fingerprint
        /// </summary>
        /// <returns>true/ false</returns>
        public bool ObfuscateIEFingerprint()
        {
            // The private overload does the masking and sets the status, and this wrapper only
            // adds the change record, written only when masking succeeded. Exceptions thrown by
            // InsertFingerprintChangeRecordToDB land in the catch below, because the overload
            // catches only its own.
            try
            {
                ResetCodeAndDescription();
                bool retVal = ObfuscateIEFingerprint(true);
                if (retVal)
                {
                    InsertFingerprintChangeRecordToDB(Browsers.InternetExplorer);
                }


                return retVal;
            }
            catch (Exception ex)
            {
                // The exception code from GetExceptionCode is folded into the description text
                // together with the message, while the result code itself is the generic exception
                // value.
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateIEFingerprint-1");
            }

            // This line is reached only after an exception, so this false always pairs with the
            // exception status set just above.
            return false;
        }

        /// <summary>
        /// Obfuscate IE fingerprint
        /// </summary>
        /// <param name="isFontsToObfuscate">
        /// parameter getting true when call to obfuscate IE fingerprint generate from UI.
        /// parameter getting false when call from ObfuscateIEFingerprint() method
        /// and performed actuall perform browser fingerprint.
        /// </param>
        /// <returns>true/ false</returns>
        private bool ObfuscateIEFingerprint(bool isFontsToObfuscate)
        {

            try
            {
                ResetCodeAndDescription();


                ConfigKeyHelper config = new ConfigKeyHelper();

                // The database path comes from the registry and may be stored in double quotes, so
                // the quotes are trimmed to give File.Exists a plain path. A missing or empty
                // value becomes an empty string, which File.Exists rejects, and the method stops
                // with code 2.
                string DatabasePath = Helper.Helper.ReadRegistryKey("DBRelativePath");
                DatabasePath = string.IsNullOrEmpty(DatabasePath) ? string.Empty : DatabasePath.Trim(new char[] { '"' });

                if (!File.Exists(DatabasePath))
                {
                    UpdateCodeAndDescription(2, "Database not found.");
                    return false;
                }

                // rnd.Next(1, 4) yields 1, 2 or 3 because the upper bound is exclusive. That value
                // and the bounds 1 and 10 are what GetRandomPluginIDBetween receives.
                System.Random rnd = new System.Random();
                PrivacyCore.DBHelper.InterceptHelper objHelper = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
                // The first argument joins the generated string with the current minute. A call
                // made seven minutes past the hour appends "-7", and the minute runs from 0 to 59
                // without zero padding.
                bool retVal = objHelper.Save(GenerateRandomUACustomString() + "-" + DateTime.Now.Minute, GetRandomPluginIDBetween(rnd.Next(1, 4), 1, 10), false, false, false, PrivacyCore.Models.Enum.Browsers.InternetExplorer);

                if (isFontsToObfuscate)
                {
                    ObfuscateFonts();
                }

                if (!retVal)
                {
                    UpdateCodeAndDescription(8, "Unable to obfuscate internet explorer fingerprint.");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Internet Explorer fingerprint obfuscate successfully.");
                }

                return retVal;
            }
            catch (Exception ex)
            {
                // This overload logs before updating the status, the reverse of the wrapper.
                // Either way, the method ends with the false below.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateIEFingerprint-2");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }



        /// <summary>
        /// Obfuscate Edge fingerprint
        /// </summary>
        /// <returns></returns>
        public bool ObfuscateEdgeFingerprint()
        {
            // This has the same shape as the IE wrapper, with the Edge value passed both to the
            // overload and to the change record.
            try
            {
                ResetCodeAndDescription();
                bool retVal = ObfuscateEdgeFingerprint(true);
                if (retVal)
                {
                    InsertFingerprintChangeRecordToDB(Browsers.MicrosoftEdge);
                }


                return retVal;
            }
            catch (Exception ex)
            {
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateEdgeFingerprint-1");
            }

            return false;
        }



        /// <summary>
        /// Obfuscate Edge fingerprint
        /// </summary>
        /// <param name="isFontsToObfuscate">
        /// parameter getting true when call to obfuscate Edge fingerprint generate from UI.
        /// parameter getting false when call from ObfuscateEdgeFingerprint() method
        /// and performed actuall perform browser fingerprint.
        /// </param>
        /// <returns>true/ false</returns>
        private bool ObfuscateEdgeFingerprint(bool isFontsToObfuscate)
        {

            try
            {
                // This overload mirrors the IE overload step for step. Only the browser value
                // passed to Save and the messages differ, so a change to one usually belongs in
                // both.
                ResetCodeAndDescription();

                ConfigKeyHelper config = new ConfigKeyHelper();

                string DatabasePath = Helper.Helper.ReadRegistryKey("DBRelativePath");
                DatabasePath = string.IsNullOrEmpty(DatabasePath) ? string.Empty : DatabasePath.Trim(new char[] { '"' });

                if (!File.Exists(DatabasePath))
                {
                    UpdateCodeAndDescription(2, "Database not found.");
                    return false;
                }

                System.Random rnd = new System.Random();
                PrivacyCore.DBHelper.InterceptHelper objHelper = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
                // Save takes the PrivacyCore browser enum, which is a separate type from the SDK's
                // Browsers enum used for requests and change records.
                bool retVal = objHelper.Save(GenerateRandomUACustomString() + "-" + DateTime.Now.Minute, GetRandomPluginIDBetween(rnd.Next(1, 4), 1, 10), false, false, false, PrivacyCore.Models.Enum.Browsers.MicrosoftEdge);

                if (isFontsToObfuscate)
                {
                    ObfuscateFonts();
                }

                if (!retVal)
                {
                    // Code 8 with this text is what the batch loop collects for a failed Edge
                    // entry.
                    UpdateCodeAndDescription(8, "Unable to obfuscate microsoft edge fingerprint.");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Microsoft Edge fingerprint obfuscate successfully.");
                }


                return retVal;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateEdgeFingerprint-2");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }


        /// <summary>
        /// Obfuscate fingerprint of Google Chrome, Mozilla FireFox, Opera, Internet Explorer and Microsoft Edge
        /// </summary>
        /// <param name="request">
        /// Extension IDs for respected browsers, if null is passed then only Internet Explorer and Microsoft Edge fingerprints will be obfuscate
        /// </param>
        /// <returns>true/ false</returns>
        public bool ObfuscateForAll(List<ObfuscationRequest> request)
        {
            try
            {
                ResetCodeAndDescription();

                // Null is turned into an empty list here, so that the IE and Edge entries below
                // can be appended to it.
                if (request == null)
                {
                    request = new List<ObfuscationRequest>();
                }

                // Missing IE and Edge entries are appended to the caller's own list, so the caller
                // sees them after the call returns. An existing entry for either browser is left
                // as it is.
                if (!request.Any(a => a.Browser == Browsers.InternetExplorer))
                {
                    request.Add(new ObfuscationRequest() { Browser = Browsers.InternetExplorer, ExtensionID = String.Empty });
                }

                if (!request.Any(a => a.Browser == Browsers.MicrosoftEdge))
                {
                    request.Add(new ObfuscationRequest() { Browser = Browsers.MicrosoftEdge, ExtensionID = String.Empty });
                }


                bool retVal = ObfuscateForRequested(request);
                var errors = ErrorDescription.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();

                // Only Chrome, Firefox and Opera take an extension ID, so only their absence is
                // noted. For example, a request holding only Chrome becomes Chrome, IE, Edge, and
                // yields those three lines plus notes for Firefox and Opera.
                if (!request.Any(a => a.Browser == Browsers.GoogleChrome)) { errors.Add("ExtensionID for Google Chrome is not provided."); }
                if (!request.Any(a => a.Browser == Browsers.MozillaFirefox)) { errors.Add("ExtensionID for Mozilla Firefox is not provided."); }
                if (!request.Any(a => a.Browser == Browsers.Opera)) { errors.Add("ExtensionID for Opera is not provided."); }
                // The code is set to Success whatever retVal is, so the returned bool, not the
                // code, tells whether any browser was masked.
                UpdateCodeAndDescription(Helper.ResultCode.Success, string.Join(Environment.NewLine, errors));
                return retVal;

            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateForAll");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Obfuscate fingerprint of the requested browsers
        /// </summary>
        /// <param name="request">
        /// Extension IDs for respected browsers, cannot be null
        /// </param>
        /// <returns>true/ false</returns>
        public bool ObfuscateForRequested(List<ObfuscationRequest> request)
        {
            try
            {
                ResetCodeAndDescription();

                // Only null is rejected. An empty list runs no iterations, leaves anySucceeded
                // false, and ends with code 8 and an empty description.
                if (request == null)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"request\" cannot be null or empty.");
                    return false;
                }

                List<string> description = new List<string>();
                // retValResult holds the outcome of the latest browser. anySucceeded records
                // whether at least one browser succeeded, and that alone decides the overall
                // result.
                bool retValResult = false;
                bool anySucceeded = false;

                foreach (ObfuscationRequest item in request)
                {
                    // Each case calls the per-browser overload with false, so fonts are not masked
                    // per browser; they are masked once after the loop.
                    switch (item.Browser)
                    {
                        case Browsers.GoogleChrome:
                            retValResult = ObfuscateChromeFingerprint(item.ExtensionID, false);

                            break;
                        case Browsers.MozillaFirefox:
                            retValResult = ObfuscateFirefoxFingerprint(item.ExtensionID, false);

                            break;
                        case Browsers.Opera:
                            retValResult = ObfuscateOperaFingerprint(item.ExtensionID, false);

                            break;
                        case Browsers.InternetExplorer:
                            retValResult = ObfuscateIEFingerprint(false);

                            break;
                        case Browsers.MicrosoftEdge:

                            retValResult = ObfuscateEdgeFingerprint(false);
                            break;
                    }

                    if (retValResult)
                    {
                        anySucceeded = true;
                    }

                    // ErrorDescription is read right after each call, so it holds the message that
                    // browser's overload left, and the lines follow the order of the request list.
                    description.Add(ErrorDescription);
                    // The loop pauses rand.Next(50) milliseconds after each entry, so every
                    // browser adds a variable delay of its own.
                    Thread.Sleep(rand.Next(50));
                }

                // Fonts are masked once for the whole batch, and only when some browser succeeded.
                if (anySucceeded)
                {
                    ObfuscateFonts();
                }

                if(anySucceeded)
                {
                    // A single change record with a null browser stands for the batch, whereas the
                    // public wrappers each record one named browser.
                    InsertFingerprintChangeRecordToDB(null);
                    UpdateCodeAndDescription(Helper.ResultCode.Success, string.Join(Environment.NewLine, description));
                }
                else
                {
                    // On failure, all collected messages are kept, so the caller can see why each
                    // browser failed.
                    UpdateCodeAndDescription(8, string.Join(Environment.NewLine, description));
                }

                return anySucceeded;

            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ObfuscateForRequested");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }



        /// <summary>
        /// get the fingerprint change details which were done with the help of this sdk before x minutes from current time
        /// </summary>
        /// <param name="MinutesBeforeNow">period of time between current time and lowest obfuscate date ( default is 60 - fetch all records of 60+ past minutes)</param>
        /// <returns>list of obfuscate details of theft fingerprint</returns>
        public List<ObfuscationDetails> GetFingerprintChanges(int? MinutesBeforeNow)
        {
            try
            {
                ResetCodeAndDescription();

                // A null argument passes this check, because a lifted comparison with null is
                // false, and then takes the 60-minute default below. Zero and negative values are
                // rejected.
                if (MinutesBeforeNow < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"MinutesBeforeNow\" cannot be less than 1");
                    return null;
                }

                MinutesBeforeNow = MinutesBeforeNow == null ? 60 : MinutesBeforeNow;
                velrarenEntriesHelper Query = new velrarenEntriesHelper();
                List<ObfuscationDetails> retList = Query.GetObfuscationHistory(MinutesBeforeNow.Value * -1);

                // A null list and an empty list are both returned to the caller with code 9, so
                // callers must handle null as well as an empty list.
                if (retList == null || retList.Count < 1)
                {
                    UpdateCodeAndDescription(9, "No obfuscation history record found.");
                }
                else
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, "Fingerprint change list returned successfully.");
                }

                return retList;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetFingerprintChanges");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return null;
        }

        /// <summary>
        /// get the potential tracking attempts before x minutes from current time
        /// </summary>
        /// <param name="MinutesBeforeNow">period of time between current time and lowest tracking down date ( default is 60 - fetch all records of 60+ past minutes)</param>
        /// <returns>list of tracking details of theft fingerprint</returns>
        public List<TrackingDetails> GetPotentialTrackingAttempts(int? MinutesBeforeNow)
        {
            try
            {
                ResetCodeAndDescription();

                // Validation and the default work the same way as in GetFingerprintChanges: null
                // passes and becomes 60, and values below 1 are rejected.
                if (MinutesBeforeNow < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"MinutesBeforeNow\" cannot be less than 1");
                    return null;
                }

                MinutesBeforeNow = MinutesBeforeNow == null ? 60 : MinutesBeforeNow;
                velrarenEntriesHelper Query = new velrarenEntriesHelper();
                // The negated minutes go to GetPotentialTrackingAttempts, so 30 becomes -30.
                List<TrackingDetails> retList = Query.GetPotentialTrackingAttempts(MinutesBeforeNow.Value * -1);

                // The empty outcome and the populated outcome both use code 10, so only the
                // description tells them apart.
                if (retList == null || retList.Count < 1)
                {
                    UpdateCodeAndDescription(10, "No tracking attempt records found.");
                }
                else
                {
                    UpdateCodeAndDescription(10, "Potential Tracking list returned successfully.");
                }

                return retList;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetPotentialTrackingAttempts");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return null;
        }

        /// <summary>
        /// delete potential tracking records before x minutes from current time 
        /// </summary>
        /// <param name="MinutesBeforeNow">period of time between current time and lowest deletion date ( default is 60 - delete all records of 60+ past minutes)</param>
        /// <returns></returns>
        public bool DeletePotentialTrackingRecord(int? MinutesBeforeNow)
        {
            try
            {
                // The default is applied before validation here, so null becomes 60 and passes;
                // the outcome matches the read methods. Neither delete method resets the status
                // first, but every path below sets it.
                MinutesBeforeNow = MinutesBeforeNow == null ? 60 : MinutesBeforeNow;

                if (MinutesBeforeNow < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"MinutesBeforeNow\" cannot be less than 1");
                    return false;
                }

                velrarenEntriesHelper Query = new velrarenEntriesHelper();
                int deletedRecords = 0;
                // The negated minutes and the literal "PotentialTracking" are passed to
                // DeleteHistoryRecords, and the number of removed rows comes back through the out
                // parameter.
                bool retVal = Query.DeleteHistoryRecords(MinutesBeforeNow.Value * -1, "PotentialTracking", out deletedRecords);
                if (retVal)
                {
                    // Three removed rows, for example, produce the text "3 records deleted."
                    UpdateCodeAndDescription(Helper.ResultCode.Success, string.Format("{0} records deleted.", deletedRecords));
                }
                else
                {
                    UpdateCodeAndDescription(11, string.Format("Unable to delete records.", deletedRecords));
                }

                return retVal;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => DeletePotentialTrackingRecord");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// delete fingerprint change records before x minutes from current time 
        /// </summary>
        /// <param name="MinutesBefore">period of time between current time and lowest change date ( default is 60 - delete all records of 60+ past minutes)</param>
        /// <returns></returns>
        public bool DeleteFingerprintChangeRecord(int? MinutesBefore)
        {
            try
            {
                // This mirrors DeletePotentialTrackingRecord except for the "FingerprintChange"
                // literal and the parameter name shown in the message.
                MinutesBefore = MinutesBefore == null ? 60 : MinutesBefore;

                if (MinutesBefore < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"MinutesBefore\" cannot be less than 1");
                    return false;
                }

                velrarenEntriesHelper Query = new velrarenEntriesHelper();
                int deletedRecords = 0;
                // With the default of 60, DeleteHistoryRecords receives -60 along with
                // "FingerprintChange".
                bool retVal = Query.DeleteHistoryRecords(MinutesBefore.Value * -1, "FingerprintChange", out deletedRecords);
                if (retVal)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.Success, string.Format("{0} records deleted.", deletedRecords));
                }
                else
                {
                    UpdateCodeAndDescription(11, string.Format("Unable to delete records.", deletedRecords));
                }

                return retVal;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => DeleteFingerprintChangeRecord");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Clear history and stored data for Google Chrome for requested attributes
        /// </summary>
        /// <param name="Attributes">list of attributes for which history and stored data need to be cleared</param>
        /// <returns></returns>
        public bool ClearChromeHistoryAndStoredData(List<BrowserAttribute> Attributes)
        {
            try
            {
                ResetCodeAndDescription();

                // A null list and an empty list are both rejected before any browser checks run.
                if (Attributes == null || Attributes.Count < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"Attributes\" cannot be null or empty.");
                    return false;
                }

                // When Chrome is not installed, this method returns false without setting a status
                // of its own on that path.
                if (!IsChromeBrowserInstalled())
                {
                    return false;
                }

                // Clearing requires Chrome to be closed, which IsBrowserOpen checks by the image
                // name chrome.exe. A running instance stops the call with code 12.
                if (IsBrowserOpen("chrome.exe"))
                {
                    UpdateCodeAndDescription(12, "Google Chrome is already open please close all the instances of browser.");
                    return false;
                }

                // Success is reported once ClearChromeHistory returns without throwing. Its result
                // is not otherwise inspected.
                ClearChromeHistory(Attributes);

                UpdateCodeAndDescription(Helper.ResultCode.Success, "History and Stored Data cleared successfully for Google Chrome.");

                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearChromeHistoryAndStoredData");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Clear history and stored data for Opera for requested attributes
        /// </summary>
        /// <param name="Attributes">list of attributes for which history and stored data need to be cleared</param>
        /// <returns></returns>
        public bool ClearOperaHistoryAndStoredData(List<BrowserAttribute> Attributes)
        {
            try
            {
                ResetCodeAndDescription();

                // The checks run in the same order as in the Chrome method: attribute list,
                // installation, then the opera.exe process check.
                if (Attributes == null || Attributes.Count < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"Attributes\" cannot be null or empty.");
                    return false;
                }

                if (!IsOperaBrowserInstalled())
                {
                    return false;
                }

                if (IsBrowserOpen("opera.exe"))
                {
                    UpdateCodeAndDescription(12, "Opera is already open please close all the instances of browser.");
                    return false;
                }

                // As with Chrome, reaching the next line is what counts as success.
                ClearOperaHistory(Attributes);

                UpdateCodeAndDescription(Helper.ResultCode.Success, "History and Stored Data cleared successfully for Opera.");

                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearOperaHistoryAndStoredData");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Clear history and stored data for Mozilla Firefox for requested attributes
        /// </summary>
        /// <param name="Attributes">list of attributes for which history and stored data need to be cleared</param>
        /// <returns></returns>
        public bool ClearFirefoxHistoryAndStoredData(List<BrowserAttribute> Attributes)
        {
            try
            {
                ResetCodeAndDescription();

                // The checks run in the same order as in the Chrome method, with the Firefox
                // install check and firefox.exe as the image name.
                if (Attributes == null || Attributes.Count < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"Attributes\" cannot be null or empty.");
                    return false;
                }

                if (!IsFirefoxBrowserInstalled())
                {
                    return false;
                }

                if (IsBrowserOpen("firefox.exe"))
                {
                    UpdateCodeAndDescription(12, "Mozilla Firefox is already open please close all the instances of browser.");
                    return false;
                }

                ClearFirefoxHistory(Attributes);

                UpdateCodeAndDescription(Helper.ResultCode.Success, "History and Stored Data cleared successfully for Mozilla Firefox.");

                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFirefoxHistoryAndStoredData");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Clear history and stored data for Internet Explorer for requested attributes
        /// </summary>
        /// <param name="Attributes">list of attributes for which history and stored data need to be cleared</param>
        /// <returns></returns>
        public bool ClearIEHistoryAndStoredData(List<BrowserAttribute> Attributes)
        {
            try
            {
                ResetCodeAndDescription();

                // The checks run in the same order as in the Chrome method, with the IE install
                // check and iexplore.exe as the image name.
                if (Attributes == null || Attributes.Count < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"Attributes\" cannot be null or empty.");
                    return false;
                }

                if (!IsIEBrowserInstalled())
                {
                    return false;
                }

                if (IsBrowserOpen("iexplore.exe"))
                {
                    UpdateCodeAndDescription(12, "Internet Explorer is already open please close all the instances of browser.");
                    return false;
                }

                ClearIEHistory(Attributes);

                UpdateCodeAndDescription(Helper.ResultCode.Success, "History and Stored Data cleared successfully for Internet Explorer.");

                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearIEHistoryAndStoredData");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }

        /// <summary>
        /// Clear history and stored data for Microsoft Edge for requested attributes
        /// </summary>
        /// <param name="Attributes">list of attributes for which history and stored data need to be cleared</param>
        /// <returns></returns>
        public bool ClearEdgeHistoryAndStoredData(List<BrowserAttribute> Attributes)
        {
            try
            {
                ResetCodeAndDescription();

                // The checks run in the same order as in the Chrome method. The open check uses
                // MicrosoftEdge.exe as the image name.
                if (Attributes == null || Attributes.Count < 1)
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"Attributes\" cannot be null or empty.");
                    return false;
                }

                if (!IsMicrosoftEdgeBrowserInstalled())
                {
                    return false;
                }

                if (IsBrowserOpen("MicrosoftEdge.exe"))
                {
                    UpdateCodeAndDescription(12, "Microsoft Edge is already open please close all the instances of browser.");
                    return false;
                }

                ClearEdgeHistory(Attributes);

                UpdateCodeAndDescription(Helper.ResultCode.Success, "History and Stored Data cleared successfully for Microsoft Edge.");

                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearEdgeHistoryAndStoredData");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }

            return false;
        }
        /// <summary>
        /// Check for Fonts is to be restore
        /// </summary>

        private void CheckForFontsRestore()
        {
            try
            {
                ConfigKeyHelper config = new ConfigKeyHelper();
                // Each flag is lower-cased and trimmed, so "False" or " false " both count. A
                // missing key gives null through the ?. chain, and null does not equal "false".
                string glbFGChngsCH = config.GetAppValue("GlobalFGChangesCH")?.ToLower()?.Trim();
                string glbFGChngsFF = config.GetAppValue("GlobalFGChangesFF")?.ToLower()?.Trim();
                string glbFGChngsOPERA = config.GetAppValue("GlobalFGChangesOPERA")?.ToLower()?.Trim();
                string glbFGChngsIE = config.GetAppValue("GlobalFGChangesIE")?.ToLower()?.Trim();
                string glbFGChngsEDGE = config.GetAppValue("GlobalFGChangesEDGE")?.ToLower()?.Trim();
                // Fonts are reset only when all five browsers read "false". A single "true", any
                // other value, or a missing key keeps the masked fonts in place.
                if (glbFGChngsCH == "false" && glbFGChngsFF == "false" && glbFGChngsOPERA == "false" && glbFGChngsIE == "false" && glbFGChngsEDGE == "false")
                    FontsRestoreToDefault();
            }
            catch (Exception ex)
            {
                // Failures here are only logged and the shared status is left untouched, so the
                // calling restore method still goes on to report success.
                Helper.Helper.WriteLogEntries(ex, "CheckForFontsRestore");
            }
        }


        /// <summary>
        /// Fonts Restore to default original
        /// </summary>

        public bool FontsRestoreToDefault()
        {
            try
            {
                ConfigKeyHelper config = new ConfigKeyHelper();
                // The install location may be stored in quotes in the registry, so the quotes are
                // trimmed before the path is built.
                string _installLocation = Helper.Helper.ReadRegistryKey("InstallLocation").Trim(new char[] { '"' });
                string _folderName = config.GetAppValue("Fonts_Path");
                // The two parts are joined by plain concatenation, so Fonts_Path must supply any
                // separator between them.
                string _destinationPath = _installLocation + _folderName;
                string fontsList = config.GetAppValue("FontList");
                // FontList is split on commas with no trimming, so a space after a comma stays
                // part of the next name. An empty value splits into one empty entry, which
                // Path.Combine turns into the folder itself, and File.Exists then skips it.
                var strFontsList = fontsList.Split(',');
                int counter = 1;
                bool val = false;
                if (strFontsList.Length > 0)
                {
                    foreach (string item in strFontsList)
                    {
                        // The retry flag and the counter restart for every font name.
                        val = false;// retry flag
                        counter = 1;
                        // The method waits 120 ms before each name, so ten names add at least 1.2
                        // seconds.
                        Thread.Sleep(120);
                        string sourcePath = Path.Combine(_destinationPath, item);
                        // Only Windows has gdi32's font table to remove the font from.
                        if (File.Exists(sourcePath) && Environment.OSVersion.Platform == PlatformID.Win32NT)
                        {
                            // The loop calls RemoveFontResource up to five times. The counter
                            // starts at 1 and is incremented after each call, and the loop stops
                            // once the counter passes 5 or once a call returns 0 and sets val.
                            do
                            {
                                int result = RemoveFontResource(sourcePath);
                                int error2 = Marshal.GetLastWin32Error();
                                val = result == 0;
                                counter++;
                            } while (counter <= 5 && !val);
                        }
                    }
                }
                //Clear font list from application config
                config.Update("FontList", "");
                // By this point FontList has been cleared in config, whatever the removal results
                // were. Success is therefore reported, and a later call finds no names left to
                // remove.
                UpdateCodeAndDescription(Helper.ResultCode.Success, "Fonts restored successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => FontsRestoreToDefault");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }
            return false;

        }
        /// <summary>
        /// Restore Chrome Fingerprint to original
        /// </summary>
        /// <returns>true/false</returns>
        public bool ChromeRestoreToDefault()
        {
            try
            {
                ResetCodeAndDescription();
                // When the browser is missing, this method returns false without setting a status
                // here.
                if (!IsChromeBrowserInstalled())
                    return false;
                // The font check runs only after the browser restore. Any failure inside it is
                // logged without changing the success reported next.
                RestoreFingerprintForTheBrowser(Browsers.GoogleChrome);
                CheckForFontsRestore();
                UpdateCodeAndDescription(Helper.ResultCode.Success, "Google Chrome restored successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ChromeRestoreToDefault");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }
            return false;
        }


        /// <summary>
        /// Restore Opera Fingerprint to original
        /// </summary>
        /// <returns>true/false</returns>
        public bool OperaRestoreToDefault()
        {
            try
            {
                ResetCodeAndDescription();
                // This follows the same order as the Chrome restore: install check, browser
                // restore, font check, then success.
                if (!IsOperaBrowserInstalled())
                    return false;
                RestoreFingerprintForTheBrowser(Browsers.Opera);
                CheckForFontsRestore();
                UpdateCodeAndDescription(Helper.ResultCode.Success, "Opera restored successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => OperaRestoreToDefault");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }
            return false;
        }

        /// <summary>
        /// Restore Firefox Fingerprint to original
        /// </summary>
        /// <returns>true/false</returns>
        public bool FirefoxRestoreToDefault()
        {
            try
            {
                ResetCodeAndDescription();
                // This follows the same order as the Chrome restore, applied to Firefox.
                if (!IsFirefoxBrowserInstalled())
                    return false;
                RestoreFingerprintForTheBrowser(Browsers.MozillaFirefox);
                CheckForFontsRestore();
                UpdateCodeAndDescription(Helper.ResultCode.Success, "Mozilla Firefox restored successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => FirefoxRestoreToDefault");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }
            return false;
        }

        /// <summary>
        /// Restore IE Fingerprint to original
        /// </summary>
        /// <returns>true/false</returns>
        public bool IERestoreToDefault()
        {
            try
            {
                ResetCodeAndDescription();
                // This follows the same order as the Chrome restore, applied to Internet Explorer.
                if (!IsIEBrowserInstalled())
                    return false;
                RestoreFingerprintForTheBrowser(Browsers.InternetExplorer);
                CheckForFontsRestore();
                UpdateCodeAndDescription(Helper.ResultCode.Success, "Internet Explorer restored successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IERestoreToDefault");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }
            return false;
        }


        /// <summary>
        /// Restore Edge Fingerprint to original
        /// </summary>
        /// <returns>true/false</returns>
        public bool EdgeRestoreToDefault()
        {
            try
            {
                ResetCodeAndDescription();
                // This follows the same order as the Chrome restore, applied to Microsoft Edge.
                if (!IsMicrosoftEdgeBrowserInstalled())
                    return false;
                RestoreFingerprintForTheBrowser(Browsers.MicrosoftEdge);
                CheckForFontsRestore();
                UpdateCodeAndDescription(Helper.ResultCode.Success, "Microsoft Edge restored successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => EdgeRestoreToDefault");
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }
            return false;
        }



        /// <summary>
        /// Starts the filter executable whose full path is stored in the registry, unless a process
        /// with that name is already running. This method does not reset the status first, but
        /// every path below sets it.
        /// </summary>
        public bool RunVelrarenFilter()
        {
            try
            {
                string filterExeFullPath = Helper.Helper.ReadRegistryKey("VelrarenAntiTrackPremiumFilter");
                filterExeFullPath = string.IsNullOrEmpty(filterExeFullPath) ? string.Empty : filterExeFullPath.Trim(new char[] { '"' });

                // The path must be non-empty, rooted and an existing file after the quotes are
                // trimmed, so a relative path is refused even if it would resolve.
                if (string.IsNullOrEmpty(filterExeFullPath) || !Path.IsPathRooted(filterExeFullPath) || !File.Exists(filterExeFullPath))
                {
                    UpdateCodeAndDescription((int)Status.FilterNotExist, "VelrarenAntiTrackPremiumFilter is missing.");
                    return false;
                }

                // The running check matches by process name without extension, so any process with
                // that name counts, whatever its location.
                if (Process.GetProcessesByName("VelrarenAntiTrackPremiumFilter").Length > 0)
                {
                    UpdateCodeAndDescription((int)Status.FilterAlreadyRunning, "VelrarenAntiTrackPremium filter is already running.");
                    return false;
                }
                // The 100 ms pause is the only wait, and success is reported without checking that
                // the process stayed up.
                Process.Start(filterExeFullPath);
                Thread.Sleep(100);

                UpdateCodeAndDescription((int)Status.Success, "VelrarenAntiTrackPremiumFilter is started successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => RunVelrarenFilter");
                // This method reports errors with Status.Error rather than the ResultCode
                // exception value used elsewhere in this class.
                UpdateCodeAndDescription((int)Status.Error, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }


            return false;
        }


        /// <summary>
        /// Stops the filter by signalling a named event rather than ending the process directly.
        /// </summary>
        public bool StopVelrarenFilter()
        {
            try
            {
                string filterExeFullPath = Helper.Helper.ReadRegistryKey("VelrarenAntiTrackPremiumFilter");
                filterExeFullPath = string.IsNullOrEmpty(filterExeFullPath) ? string.Empty : filterExeFullPath.Trim(new char[] { '"' });

                // The same path checks as RunVelrarenFilter apply, so a missing executable is
                // reported before the process check.
                if (string.IsNullOrEmpty(filterExeFullPath) || !Path.IsPathRooted(filterExeFullPath) || !File.Exists(filterExeFullPath))
                {
                    UpdateCodeAndDescription((int)Status.FilterNotExist, "VelrarenAntiTrackPremiumFilter is missing.");
                    return false;
                }

                // No matching process means there is nothing to stop, which is reported with code
                // 15.
                if (Process.GetProcessesByName("VelrarenAntiTrackPremiumFilter").Length < 1)
                {
                    UpdateCodeAndDescription(15, "VelrarenAntiTrackPremiumFilter is not running.");
                    return false;
                }
                // This opens or creates the manual-reset event with this name and sets it. A
                // process waiting on that name sees the signal, and the event stays set until
                // something resets it.
                EventWaitHandle wh = new EventWaitHandle(false, EventResetMode.ManualReset, "AVATP_NF-GLOBAL_CloseApplication");
                wh.Set();

                // Success here means the signal was sent; the method does not wait for the filter
                // process to exit.
                UpdateCodeAndDescription((int)Status.Success, "VelrarenAntiTrackPremiumFilter is stoped successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => StopVelrarenFilter");
                UpdateCodeAndDescription((int)Status.Error, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }


            return false;
        }
        #endregion
    }

}
