/*
 * A notification UserControl that hosts a CefSharp ChromiumWebBrowser, loads a given URL into it
 * and exposes a native object named "app" to the page's JavaScript. The constructor builds the
 * whole thing: it sets DataContext to itself so the XAML can bind to NWidth, NHeight and
 * ShowHeader, registers the script object and defers loading until the browser reports it is
 * initialized. The control starts hidden. If the page fails to load, the parent taskbar balloon is
 * closed on the UI thread. On unload, the handler clears TaskbarIcon.IsIPMOpen. System keys are
 * swallowed so that Alt-based presses go no further. Each handler catches and logs its own
 * exceptions instead of letting them propagate.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using dravoVik.ModelHelper;
using Hardcodet.Wpf.TaskbarNotification;
using CefSharp.Wpf;
using CefSharp;
using Microsoft.Win32;

namespace dravoVik.CustomControl
{
    public partial class IPMNotification : UserControl, INotifyPropertyChanged
    {
        double nWidth = 0;
        double nHeight = 0;
        bool showHeader = false;

        public ChromiumWebBrowser Browser;
        bool IsBrowserLoadingError = false;
        velrarenDashboard Dashboard;

        /// <summary>
        /// NWidth, NHeight and ShowHeader raise this event on every set, even when the value is
        /// unchanged, so XAML bound to them updates.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public double NWidth
        {
            get { return nWidth; }
            set
            {
                nWidth = value;
                OnPropertyChanged("NWidth");
            }
        }

        public double NHeight
        {
            get { return nHeight; }
            set
            {
                nHeight = value;
                OnPropertyChanged("NHeight");
            }
        }

        public bool ShowHeader
        {
            get { return showHeader; }
            set
            {
                showHeader = value;
                OnPropertyChanged("ShowHeader");
            }
        }

        velrarenHelper avHelper = new velrarenHelper();
        public IPMNotification(velrarenDashboard _dashboard, string url)
        {
            try
            {
                Dashboard = _dashboard;
                // Set before InitializeComponent so that bindings in the markup resolve against
                // this control as soon as they are created.
                DataContext = this;
                InitializeComponent();
                Browser = new ChromiumWebBrowser();
                BindingOptions bo = new BindingOptions();
                // With camel-casing off, the page calls the host object's members under their .NET
                // names exactly as written.
                bo.CamelCaseJavascriptNames = false;
                // The object is registered before the page loads; Load is only called later, in
                // the initialization handler.
                Browser.RegisterJsObject("app", new IPMNativeHost(false, string.Empty, Dashboard, this, null), bo);
                // Load waits until the underlying browser reports that it is initialized, so the
                // URL is requested only once the browser can take it.
                Browser.IsBrowserInitializedChanged += delegate (object sender, DependencyPropertyChangedEventArgs args)
                {
                    if (Browser.IsBrowserInitialized)
                    {
                        Browser.Load(url);
                        // If hklmConfig is null, the whole chain yields null. Dev tools open only
                        // when the value is exactly the string "true".
                        var isDevToolsEnabled = velrarenDashboard.hklmConfig?.GetValue("alphadev").ToLTString();
                        if (isDevToolsEnabled == "true")
                        {
                            Browser.ShowDevTools();
                        }
                    }
                };
                Browser.MenuHandler = new CustomCefMenuHandler();
                ShowHeader = false;
                Visibility = Visibility.Hidden;
                Browser.LoadError += BrowserLoadError;
                NWidth = 360;
                // Height is read after InitializeComponent, so it reflects whatever the markup
                // set; if the markup sets none, WPF reports NaN here.
                NHeight = Height;
                Width = NWidth;
                RootContainer.Children.Add(Browser);
            }
            catch (Exception ex)
            {
                // An exception here leaves the control partly built, for example without the
                // browser added to RootContainer, and is only logged.
                Helper.WriteLogEntries(ex, "IPMNotification");
            }
        }


        private void BrowserLoadError(object sender, LoadErrorEventArgs e)
        {
            try
            {
                IsBrowserLoadingError = true;
                // CefSharp raises LoadError off the UI thread, so the taskbar lookup and balloon
                // close are marshalled through the dispatcher.
                velrarenDashboard.CustDispatcher.Invoke(delegate
                {
                    TaskbarIcon parentTaskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                    // If the control is not inside a taskbar balloon, there is nothing to close
                    // and the error only sets the flag.
                    if (parentTaskbarIcon != null)
                    {
                        parentTaskbarIcon.CloseBalloon();
                    }
                });
            }
            catch(Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMNotification => BrowserLoadError");
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                TaskbarIcon.IsIPMOpen = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMNotification => UserControl_Unloaded");
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // WPF reports Alt combinations and F10 as Key.System; marking them handled stops
                // further WPF processing of those presses.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMNotification => UserControl_KeyDown");
            }
        }
    }
}
