/*
 * Bridges JavaScript calls from embedded Chromium pages into the WPF host. A page calls asyncCall
 * with a method name, an argument bag and a JavaScript callback, and the matching native action
 * runs on the dashboard's dispatcher. Before dispatching, the argument bag is tested first as a
 * string-keyed dictionary and then as an object array, and that result decides how unknown method
 * names are answered. Activation calls answer the callback at once and report the real outcome
 * later by running an app.avEvents.emitEvent script, built by BuildEmitEventScript, in the header
 * notification's browser. ChromeLifeSpanHandler sends popup URLs from embedded browsers to
 * velrarenHelper.LaunchBrowserForSearch instead of letting them open their own windows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CefSharp;
using dravoVik.CustomControl;
using Hardcodet.Wpf.TaskbarNotification;

namespace dravoVik.ModelHelper
{
    /// <summary>
    /// One instance is bound to one hosting surface: a dashboard panel when Elem234 is true,
    /// otherwise a notification popup or a notification header. The constructor arguments decide
    /// which branches of asyncCall can do anything.
    /// </summary>
    public class IPMNativeHost
    {
        /// <summary>
        /// Created once per host and reused for opening URLs and processing activation keys.
        /// </summary>
        velrarenHelper avHelper;
        IPMNotification notification;
        IPMNotificationHeader notificationHeader;
        velrarenDashboard Dashboard;
        /// <summary>
        /// Filled from notification.Parent in the window.onload and window.close cases. It stays
        /// null if the notification is not hosted directly in a Popup.
        /// </summary>
        System.Windows.Controls.Primitives.Popup popup;
        /// <summary>
        /// When true, window.onload resizes a dashboard container named by Elem234Ref. When false,
        /// it sizes the notification popup.
        /// </summary>
        bool Elem234 = false;
        /// <summary>
        /// Compared as-is against the lowercase names "headerui", "privacyscore" and
        /// "systemprivacy". Any other value makes window.onload do nothing in dashboard mode.
        /// </summary>
        string Elem234Ref = "";

        /// <summary>
        /// Only stores references and creates the helper. Both notification arguments may be null,
        /// and each asyncCall case checks for the one it needs.
        /// </summary>
        public IPMNativeHost(bool elem234, string elem234Ref, velrarenDashboard _dashboard, IPMNotification _notification = null, IPMNotificationHeader _notificationHeader = null)
        {
            try
            {
                Elem234 = elem234;
                Elem234Ref = elem234Ref;

                Dashboard = _dashboard;
                notification = _notification;
                notificationHeader = _notificationHeader;
                avHelper = new velrarenHelper();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "IPMNativeHost"); }
        }

        /// <summary>
        /// tCallback is expected to be a CefSharp IJavascriptCallback. tArgs is either a
        /// Dictionary&lt;string, object&gt; or an object[], depending on how the page passed its
        /// arguments. The method name is matched case-insensitively after trimming. Every reply
        /// goes through the callback, a later emitEvent script, or both.
        /// </summary>
        public void asyncCall(string inValue, object tCallback, object tArgs)
        {
            // Declared outside the try so the outer catch knows whether the failing case expected
            // a no-argument callback reply.
            bool noArgs = false;
            try
            {
                // Ends up true only when tArgs could not be cast to a dictionary. A null tArgs
                // casts without error, so null arguments keep this false.
                bool newAsyncCall = false;
                // Used only in log text. The switch further down works on the lowercased, trimmed
                // inValue instead.
                string inValueTest = string.IsNullOrWhiteSpace(inValue) ? "EMPTY_EN" : inValue;

                try
                {
                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        Helper.WriteLog("First Try With Dictionary - " + inValueTest, "asyncCall-TestCode");
                    }

                    // This cast throws if tArgs is any other type, for example an object[]. That
                    // jump into the catch is how the argument shape is detected. For {url:"x",
                    // width:5} the log line reads "T1 - x,5".
                    Dictionary<string, object> varTest = (Dictionary<string, object>)tArgs;
                    string outputString = string.Empty;
                    if (varTest != null)
                    {
                        foreach (KeyValuePair<string, object> keyValuePairTest in varTest)
                        {
                            outputString += keyValuePairTest.Value + ",";
                        }
                    }
                    // Trim(',') removes the trailing separator left by the loop. An empty or null
                    // dictionary logs "NO T1".
                    outputString = string.IsNullOrWhiteSpace(outputString) ? "NO T1" : outputString.Trim(',');
                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        Helper.WriteLog("T1 - " + outputString, "asyncCall-TestCode");
                    }

                    newAsyncCall = false;
                }
                catch (Exception exxTest)
                {
                    // Reached when tArgs is not a dictionary. If it is not an object[] either, the
                    // next cast throws out to the outer catch, which replies through the callback
                    // with the error.
                    newAsyncCall = true;

                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        Helper.WriteLog("Exception Try With Object Array - " + inValueTest, "asyncCall-TestCode");
                    }

                    object[] argsTest = (object[])tArgs;
                    string outputStringtTest = string.Empty;
                    if (argsTest != null)
                    {
                        foreach (object val in argsTest)
                        {
                            // Null elements become empty strings, so [null,"a"] logs "T2 - ,a".
                            outputStringtTest += (Convert.ToString(val) == null ? "" : Convert.ToString(val)) + ",";
                        }
                    }
                    outputStringtTest = string.IsNullOrWhiteSpace(outputStringtTest) ? "NO T2" : outputStringtTest.Trim(',');
                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        Helper.WriteLog("T2 - " + outputStringtTest, "asyncCall-TestCode");
                    }

                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        Helper.WriteLogEntries(exxTest, "asyncCall-TestCode");
                    }

                    string excStackTraceTest = Convert.ToString(exxTest.StackTrace);
                    excStackTraceTest = string.IsNullOrWhiteSpace(excStackTraceTest) ? "TestCode - No StackTrace" : excStackTraceTest;
                    if (Constants.AppSettingsConfig.debugLogging)
                    {
                        Helper.WriteLog("TestCode StackTrace - " + excStackTraceTest, "asyncCall-TestCode");
                    }
                }

                // Every native action runs synchronously on the dashboard dispatcher, because the
                // cases touch WPF elements. An exception thrown inside this action surfaces in the
                // outer catch below.
                velrarenDashboard.CustDispatcher.Invoke(new Action(() =>
                {
                    Dictionary<string, object> args = null;
                    object[] objArrArgs = null;

                    // Set by any path that has already invoked tCallback. The shared tail after
                    // the switch then skips a second reply.
                    bool callbackExecuted = false;
                    // Cases set this to null on success. The tail then sends ["", "{}"]. When it
                    // holds a code and description, those fields go into the reply.
                    IPMCallback outValue = new IPMCallback();

                    // Reassigns the captured parameter. From here on, later comparisons such as
                    // inValue == "insertwalletkey" see the lowercased form.
                    inValue = string.IsNullOrWhiteSpace(inValue) ? string.Empty : inValue.ToLower().Trim();
                    switch (inValue)
                    {
                        // Requires dictionary arguments with a string "url" and int "width" and
                        // "height". A missing key or a wrong type throws before the window opens.
                        // The window always opens at 670 by 400, whatever width and height were
                        // passed.
                        case "app.windowmanager.showmodaless":
                            args = null;
                            args = (Dictionary<string, object>)tArgs;
                            string argStr1 = (string)args["url"];
                            int argInt2 = (int)args["width"];
                            int argInt3 = (int)args["height"];
                            velrarenDashboard.ipmHelper.ShowModalLessWindow(argStr1, 670, 400);
                            outValue = null;
                            break;

                        // Requires a dictionary with a string "url". An object[] argument makes
                        // the cast throw into the outer catch.
                        case "app.windowmanager.showstorewindow":
                            args = null;
                            args = (Dictionary<string, object>)tArgs;
                            string argStr2 = (string)args["url"];
                            velrarenDashboard.ipmHelper.ShowModalWindow(argStr2);
                            outValue = null;
                            break;

                        // An empty or whitespace url does not throw. It is reported back as code
                        // ATP-001, so the page receives ["url not found to open", json].
                        case "openurl":
                            args = null;
                            args = (Dictionary<string, object>)tArgs;
                            string url = (string)args["url"];
                            if (!string.IsNullOrWhiteSpace(url))
                            {
                                avHelper.LaunchBrowserForSearch(url);
                                outValue = null;
                            }
                            else
                            {
                                outValue = new IPMCallback() { code = "ATP-001", description = "url not found to open" };
                            }
                            break;

                        // The page reports its rendered size here. Both "width" and "height" must
                        // be boxed ints, or the unboxing casts throw.
                        case "window.onload":
                            args = null;
                            args = (Dictionary<string, object>)tArgs;
                            if (Elem234)
                            {
                                switch (Elem234Ref)
                                {
                                    case "headerui":
                                        // The container is made 2 pixels wider than the reported
                                        // content, and the browser is sized to match the
                                        // container. For width 300 and height 120, both become 302
                                        // by 120 before the container is shown.
                                        Dashboard.IPM234ContainerHeader.Width = (int)(args["width"]) + 2;
                                        Dashboard.IPM234ContainerHeader.Height = (int)(args["height"]);
                                        Dashboard.cefBrowserHeader.Width = Dashboard.IPM234ContainerHeader.Width;
                                        Dashboard.cefBrowserHeader.Height = Dashboard.IPM234ContainerHeader.Height;
                                        Dashboard.IPM234ContainerHeader.Visibility = Visibility.Visible;
                                        break;

                                    case "privacyscore":
                                        Dashboard.IPM234ContainerPrivacyScore.Width = (int)(args["width"]) + 2;
                                        Dashboard.IPM234ContainerPrivacyScore.Height = (int)(args["height"]);
                                        Dashboard.cefBrowserPrivacyScore.Width = Dashboard.IPM234ContainerPrivacyScore.Width;
                                        Dashboard.cefBrowserPrivacyScore.Height = Dashboard.IPM234ContainerPrivacyScore.Height;
                                        Dashboard.IPM234ContainerPrivacyScore.Visibility = Visibility.Visible;
                                        break;

                                    case "systemprivacy":
                                        Dashboard.IPM234ContainerSystemPrivacy.Width = (int)(args["width"]) + 2;
                                        Dashboard.IPM234ContainerSystemPrivacy.Height = (int)(args["height"]);
                                        Dashboard.cefBrowserSystempPrivacy.Width = Dashboard.IPM234ContainerSystemPrivacy.Width;
                                        Dashboard.cefBrowserSystempPrivacy.Height = Dashboard.IPM234ContainerSystemPrivacy.Height;
                                        Dashboard.IPM234ContainerSystemPrivacy.Visibility = Visibility.Visible;
                                        break;

                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // If the host was built without a notification, a non-dashboard
                                // onload only replies to the callback.
                                if (notification != null)
                                {
                                    notification.NWidth = (int)(args["width"]);
                                    notification.NHeight = (int)(args["height"]);
                                    notification.Visibility = Visibility.Visible;
                                    notification.Opacity = 100;
                                    TaskbarIcon.IsIPMOpen = true;
                                    // The cast assumes the notification's parent is a Popup. A
                                    // different parent type throws here.
                                    popup = (System.Windows.Controls.Primitives.Popup)(notification.Parent);
                                    if (popup != null)
                                    {
                                        // Places the popup so its bottom touches the work-area
                                        // bottom. For a work-area bottom of 1040 and NHeight 200,
                                        // the offset is 1040 - 199 = 841.
                                        popup.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - (notification.NHeight - 1);
                                    }
                                }
                            }
                            outValue = null;
                            break;

                        // Closes the popup around the notification if there is one, otherwise the
                        // header window. With neither present, the call only replies.
                        case "window.close":
                            // Makes the tail invoke the callback with no arguments.
                            noArgs = true;
                            if (notification != null)
                            {
                                popup = (System.Windows.Controls.Primitives.Popup)(notification.Parent);
                                if (popup != null)
                                {
                                    popup.IsOpen = false;
                                }
                            }
                            else if (notificationHeader != null)
                            {
                                notificationHeader.Close();
                            }
                            outValue = null;
                            break;

                        // Despite the case name, this case only calls IPMHelper.GetAppInForefront
                        // and replies with no arguments.
                        case "app.utils.executeantitrack":
                            noArgs = true;
                            IPMHelper.GetAppInForefront();
                            outValue = null;
                            break;

                        // Both names share this path and expect object[] arguments. Index 0 is the
                        // activation key and index 2 is the event name used to report the result.
                        // Index 1 is the product code for activateproduct and the correlation id
                        // for insertwalletkey. For activateproduct, index 4 carries the
                        // correlation id when present.
                        case "insertwalletkey":
                        case "activateproduct":
                            // Logging is forced on for the whole activation path. The previous
                            // setting is put back after the try/catch.
                            bool tempLog = Constants.AppSettingsConfig.debugLogging;
                            Constants.AppSettingsConfig.debugLogging = true;

                            try
                            {
                                if (Constants.AppSettingsConfig.debugLogging)
                                {
                                    Helper.WriteLog("Inside ActivateProduct", "asyncCall - ActivateProduct");
                                }
                                objArrArgs = null;
                                objArrArgs = (object[])tArgs;

                                outValue = null;

                                string strInputValues = string.Empty;
                                if (tArgs != null)
                                {
                                    objArrArgs = (object[])tArgs;
                                    int argIndex = 0;
                                    if (objArrArgs != null)
                                    {
                                        foreach (object obj in objArrArgs)
                                        {
                                            // Index 0 is masked in the log. For
                                            // ["KEY","ATP1","onAct"] the log reads "0 - ***,1 -
                                            // ATP1,2 - onAct".
                                            strInputValues += string.Format("{0} - {1},", argIndex.ToString(), argIndex == 0 ? "***" : Convert.ToString(obj));
                                            argIndex++;
                                        }
                                    }
                                    strInputValues = string.IsNullOrWhiteSpace(strInputValues) ? "no argument found" : strInputValues.Trim(',');
                                    if (Constants.AppSettingsConfig.debugLogging)
                                    {
                                        Helper.WriteLog(strInputValues, "asyncCall - ActivateProduct-Args");
                                    }
                                }
                                else
                                {
                                    if (Constants.AppSettingsConfig.debugLogging)
                                    {
                                        Helper.WriteLog("tArgs is null", "asyncCall - ActivateProduct-Args");
                                    }
                                }

                                // Without a notification header there is nowhere to emit the
                                // result. Nothing happens, and the tail replies ["", "{}"].
                                if (notificationHeader != null)
                                {
                                    // At least three arguments are needed, because index 2 names
                                    // the event to emit.
                                    if (objArrArgs != null && objArrArgs.Length > 2)
                                    {
                                        // The callback below is answered with ["", ""] before
                                        // activation runs. The page gets the real outcome only
                                        // through the emitEvent script later.
                                        string strProdCode = Convert.ToString(objArrArgs[1]);
                                        strProdCode = string.IsNullOrWhiteSpace(strProdCode) ? string.Empty : strProdCode.ToLower().Trim();
                                        // Callback                                
                                        List<string> lstCallback = new List<string>
                                        {
                                            "",
                                            ""
                                        };
                                        ((IJavascriptCallback)tCallback).ExecuteAsync(lstCallback);
                                        callbackExecuted = true;

                                        if (Constants.AppSettingsConfig.debugLogging)
                                        {
                                            Helper.WriteLog("callback executed", "asyncCall - ActivateProduct");
                                        }

                                        if (Constants.AppSettingsConfig.debugLogging)
                                        {
                                            Helper.WriteLog("product code - " + strProdCode, "asyncCall - ActivateProduct");
                                        }

                                        string strActivationKey = string.Empty;
                                        string strCorellationId = string.Empty;

                                        // activateproduct proceeds only for product codes starting
                                        // with "atp" or "apw" after lowercasing. insertwalletkey
                                        // always proceeds.
                                        if (((inValue == "activateproduct") && (strProdCode.StartsWith("atp") || strProdCode.StartsWith("apw"))) || inValue == "insertwalletkey")
                                        {
                                            strActivationKey = Convert.ToString(objArrArgs[0]);
                                            if (inValue == "insertwalletkey")
                                            {
                                                strCorellationId = Convert.ToString(objArrArgs[1]);
                                            }
                                            else if (inValue == "activateproduct" && objArrArgs.Length >= 5)
                                            {
                                                // With fewer than five arguments, activateproduct
                                                // sends an empty correlation id.
                                                strCorellationId = Convert.ToString(objArrArgs[4]);
                                            }

                                            string newLine = Environment.NewLine;

                                            if (Constants.AppSettingsConfig.debugLogging)
                                            {
                                                Helper.WriteLog("Before Activation - " + newLine
                                                    + "MethodName - " + inValue + newLine
                                                    + "ActivationKey - " + (string.IsNullOrEmpty(strActivationKey) ? string.Empty : "***") + newLine
                                                    + "CorellationId - " + strCorellationId + newLine
                                                , "asyncCall - ActivateProduct");
                                            }

                                            // Runs synchronously on the dispatcher thread. Its
                                            // boolean result is turned into "0" (activated) or "1"
                                            // (not activated) for both fields of the emitted
                                            // payload.
                                            bool isActivated = avHelper.ProcessActivationKeyFromIPM(inValue, Dashboard, strActivationKey, strCorellationId, Dashboard.VelrarenVersion, Dashboard.GetGACDParameters("", ""));

                                            string strOut = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>() {
                                                { "activationCodeState", isActivated ? "0" : "1"},
                                                { "resultCode", isActivated ? "0" : "1"}
                                            });
                                            // objArrArgs[2] is the page-chosen event name. For
                                            // "onAct" and a success, the script becomes
                                            // app.avEvents.emitEvent("onAct","{\"activationCodeState\":\"0\",\"resultCode\":\"0\"}").
                                            string strJs = BuildEmitEventScript(objArrArgs[2], strOut);

                                            notificationHeader?.Browser?.ExecuteScriptAsync(strJs);
                                        }
                                        else
                                        {
                                            if (Constants.AppSettingsConfig.debugLogging)
                                            {
                                                Helper.WriteLog("Invalid Product Code - " + strProdCode, "asyncCall - ActivateProduct");
                                            }

                                            // Blocks the dispatcher thread for one second before
                                            // emitting the failure event for an unknown product
                                            // code.
                                            System.Threading.Thread.Sleep(1_000);

                                            string strOut = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>() {
                                                { "activationCodeState", "1"},
                                                { "resultCode", "1"}
                                            });
                                            string strJs = BuildEmitEventScript(objArrArgs[2], strOut);

                                            notificationHeader?.Browser?.ExecuteScriptAsync(strJs);
                                        }
                                    }
                                    else
                                    {
                                        // Too few arguments means no event name is available. The
                                        // failure text goes back through the callback instead.
                                        if (Constants.AppSettingsConfig.debugLogging)
                                        {
                                            Helper.WriteLog("invalid or less input parameter", "asyncCall - ActivateProduct");
                                        }

                                        List<string> lstCallback = new List<string>
                                        {
                                            "",
                                            "invalid or less input parameter"
                                        };
                                        ((IJavascriptCallback)tCallback).ExecuteAsync(lstCallback);
                                        callbackExecuted = true;
                                    }
                                }
                            }
                            catch (Exception exx)
                            {
                                // If the callback was already answered, only the failure event is
                                // emitted. Otherwise the error message is sent first, followed by
                                // a one-second pause.
                                IJavascriptCallback jsCB = (IJavascriptCallback)tCallback;
                                if (objArrArgs != null && objArrArgs.Length > 2)
                                {
                                    if (!callbackExecuted)
                                    {
                                        jsCB.ExecuteAsync(new List<string>()
                                        {
                                            "",
                                            exx.Message
                                        });
                                        callbackExecuted = true;
                                        System.Threading.Thread.Sleep(1000);
                                    }

                                    // The failure event is emitted only when the header browser
                                    // exists and can run script in its main frame.
                                    if ((notificationHeader?.Browser != null) && (notificationHeader?.Browser.CanExecuteJavascriptInMainFrame ?? false))
                                    {
                                        string strOut = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>() {
                                            { "activationCodeState", "1"},
                                            { "resultCode", "1"}
                                        });
                                        string strJs = BuildEmitEventScript(objArrArgs[2], strOut);

                                        notificationHeader.Browser.ExecuteScriptAsync(strJs);
                                    }
                                }
                                // Covers exceptions thrown before the argument count was known,
                                // for example when tArgs is not an object[].
                                if (!callbackExecuted)
                                {
                                    if (jsCB != null && jsCB.CanExecute)
                                    {
                                        jsCB.ExecuteAsync(new List<string>()
                                        {
                                            "",
                                            exx.Message
                                        });
                                    }
                                }
                                // Marked as answered even when jsCB could not execute, so the tail
                                // never tries again.
                                callbackExecuted = true;

                                Helper.WriteLogEntries(exx, "asyncCall - ActivateProduct");

                                string excStackTrace = Convert.ToString(exx.StackTrace);
                                excStackTrace = string.IsNullOrWhiteSpace(excStackTrace) ? "no stacktrace" : excStackTrace;
                                if (Constants.AppSettingsConfig.debugLogging)
                                {
                                    Helper.WriteLog("StackTrace - " + excStackTrace, "asyncCall - ActivateProduct");
                                }
                            }
                            // Reached after both success and handled failure, so the forced
                            // logging never outlives this call.
                            Constants.AppSettingsConfig.debugLogging = tempLog;
                            break;

                        // Unknown names are answered in one of two ways. Dictionary or null
                        // arguments get code "1" and the text "<name> not implemented". Array
                        // arguments are treated like an activation call: the callback gets ["",
                        // ""], and a failure event is emitted through the header browser.
                        default:
                            if (!newAsyncCall)
                            {
                                noArgs = true;
                                outValue.code = "1";
                                outValue.description = inValue + " not implemented";
                            }
                            else
                            {
                                List<string> lstCallback2 = new List<string>
                                {
                                    "",
                                    ""
                                };
                                ((IJavascriptCallback)tCallback).ExecuteAsync(lstCallback2);
                                callbackExecuted = true;

                                objArrArgs = null;
                                objArrArgs = (object[])tArgs;
                                // Index 2 names the event. With fewer than three arguments the
                                // event name is empty, and a null tArgs gives an empty name as
                                // well.
                                string strCB = objArrArgs?.Length > 2 ? Convert.ToString(objArrArgs[2]) : "";
                                strCB = string.IsNullOrWhiteSpace(strCB) ? string.Empty : strCB;

                                string strResult = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>() {
                                        { "activationCodeState", "1"},
                                        { "resultCode", "1"}
                                    });
                                string strScript = BuildEmitEventScript(strCB, strResult);
                                notificationHeader.Browser.ExecuteScriptAsync(strScript);
                            }

                            if (Constants.AppSettingsConfig.debugLogging)
                            {
                                // Only the not-implemented branch sets outValue.description. In
                                // the array branch it is still the default value of a fresh
                                // IPMCallback.
                                Helper.WriteLogEntries(new Exception(outValue.description), "IPMNotification - asyncCall");
                            }

                            // Leaves the dispatched action, so the shared reply below is skipped.
                            // Both branches above have already produced their own answer.
                            return;
                    }
                    // Shared reply for every case that did not answer on its own.
                    if (!callbackExecuted)
                    {
                        IJavascriptCallback jsCB = (IJavascriptCallback)tCallback;
                        if (jsCB != null && jsCB.CanExecute)
                        {
                            // No-argument cases reply with an empty call. All others reply with
                            // [description, JSON of outValue], or ["", "{}"] when outValue is
                            // null.
                            if (noArgs)
                            {
                                jsCB.ExecuteAsync();
                            }
                            else
                            {
                                List<string> lstCallback = new List<string>
                                    {
                                        outValue == null ? "" : outValue.description,
                                        outValue == null ? "{}" : Newtonsoft.Json.JsonConvert.SerializeObject(outValue)
                                    };
                                jsCB.ExecuteAsync(lstCallback);
                            }
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                // Catches failures from the argument probe and from the dispatched action, such as
                // bad casts or missing dictionary keys.
                IJavascriptCallback jsCB = (IJavascriptCallback)tCallback;

                Helper.WriteLogEntries(ex, "IPMNativeHost => asyncCall");
                // The reply has the form [message, JSON with code "0" and the message], unless the
                // failing case expected a no-argument reply.
                if (tCallback != null && jsCB.CanExecute)
                {
                    if (noArgs)
                    {
                        jsCB.ExecuteAsync();
                    }
                    else
                    {
                        List<string> lstCallback = new List<string>
                            {
                                ex.Message,
                                Newtonsoft.Json.JsonConvert.SerializeObject(new IPMCallback(){code="0",description=ex.Message})
                            };
                        jsCB.ExecuteAsync(lstCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Both values are run through JSON serialization, so each becomes a quoted, escaped
        /// JavaScript string literal. Quotes or backslashes in either one cannot break the script.
        /// The page therefore receives the payload as a JSON string, not as an object.
        /// </summary>
        private static string BuildEmitEventScript(object eventName, string payload)
        {
            // A null event name becomes "", giving the literal "".
            string eventLiteral = Newtonsoft.Json.JsonConvert.SerializeObject(Convert.ToString(eventName) ?? string.Empty);
            string payloadLiteral = Newtonsoft.Json.JsonConvert.SerializeObject(payload ?? string.Empty);
            return "app.avEvents.emitEvent(" + eventLiteral + "," + payloadLiteral + ");";
        }
    }

    /// <summary>
    /// Set on embedded Chromium browsers. It lets them close normally and opens every popup URL
    /// through the app's own launcher.
    /// </summary>
    public class ChromeLifeSpanHandler : ILifeSpanHandler
    {
        /// <summary>
        /// Returning false lets CefSharp's default close handling go ahead.
        /// </summary>
        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            try
            {
                return false;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "IPMNativeHost => ChromeLifeSpanHandler => DoClose");
                return false;
            }
        }

        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // none.
        }

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // none.
        }

        /// <summary>
        /// Returning true cancels CEF's own popup window after the URL has been handed to
        /// LaunchBrowserForSearch. If launching throws, false is returned and CEF opens the popup
        /// itself.
        /// </summary>
        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // Assigned before the try because it is an out parameter. Leaving it null means no
            // custom browser hosts the popup.
            newBrowser = null;
            try
            {
                velrarenHelper helper = new velrarenHelper();
                helper.LaunchBrowserForSearch(targetUrl);
                return true;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "IPMNativeHost => ChromeLifeSpanHandler => OnBeforePopup");
                return false;
            }
        }
    }
}
