/*
 * Hosts a web page in a separate window and keeps the window hidden until that page has loaded.
 * The constructor creates the embedded browser, exposes a native "app" object to page script, and
 * starts the load once the browser is initialized. The loading-state and load-error handlers share
 * the IsBrowserLoadingError flag. Any failed load closes the window. A completed load without an
 * error makes the window visible, adds its border rectangle and brings it to the front.
 */
using dravoVik.ModelHelper;
using CefSharp;
using CefSharp.Wpf;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Helper = velraren.SDK.Helper.Helper;

namespace dravoVik.CustomControl
{
    /// <summary>
    /// Interaction logic for IPMNotificationHeader.xaml
    /// </summary>
    public partial class IPMNotificationHeader : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor and added to row 1 of mainGrid, so it stays null if
        /// construction fails early; LoadUrl checks for that.
        /// </summary>
        public ChromiumWebBrowser Browser;
        private velrarenDashboard Dashboard;
        /// <summary>
        /// Set only by Browser_LoadError; once true, later completed loads no longer reveal the
        /// window.
        /// </summary>
        private bool IsBrowserLoadingError;
        public bool _showHeader;
        Rectangle rect;
        /// <summary>
        /// Holds only the constructor's url; LoadUrl does not update it, so the error filter always
        /// compares against the first address.
        /// </summary>
        private string ipmUrl;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private double nWidth;
        /// <summary>
        /// Raises PropertyChanged because the window is its own DataContext, so XAML bindings to
        /// this value refresh when it is set.
        /// </summary>
        public double NWidth
        {
            get
            {
                return nWidth;
            }
            set
            {
                nWidth = value;
                OnPropertyChanged("NWidth");
            }
        }

        private double nHeight;
        public double NHeight
        {
            get
            {
                return nHeight;
            }
            set
            {
                nHeight = value;
                OnPropertyChanged("NHeight");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        BrushConverter bc = new BrushConverter();

        public IPMNotificationHeader(velrarenDashboard dashboard, string url, double width, double height)
        {
            try
            {
                ipmUrl = url;
                Dashboard = dashboard;
                this.DataContext = this;
                InitializeComponent();
                this.ShowInTaskbar = false;
                // The window is taller than the browser by a fixed 41; for example, a height of
                // 300 gives a 341 window holding a 300 browser.
                this.Height = height + 41;
                IsBrowserLoadingError = false;
                NWidth = width;
                // Hidden until Browser_LoadingStateChanged reports a finished load without error,
                // so a failing page is never shown.
                myself.Visibility = Visibility.Hidden;

                Browser = new ChromiumWebBrowser();
                this.Browser.Height = height;
                var option = new BindingOptions() { CamelCaseJavascriptNames = false };
                // Page script reaches the native host under the name "app", and
                // CamelCaseJavascriptNames = false keeps member names exactly as declared in .NET.
                Browser.RegisterJsObject("app", new IPMNativeHost(false, string.Empty, this.Dashboard, null, this), option);

                // Load is deferred until the browser is initialized, so the registered object and
                // handlers are in place before navigation.
                Browser.IsBrowserInitializedChanged += (sender, args) =>
                {
                    if (Browser.IsBrowserInitialized)
                    {
                        Browser.Load(url);
                        // When the config or the value is missing, the null-conditional chain
                        // yields null, which is not "true", so DevTools stay closed.
                        if(velrarenDashboard.hklmConfig?.GetValue("alphadev").ToLTString() == "true")
                            Browser.ShowDevTools();
                    }
                };

                Browser.MenuHandler = new CustomCefMenuHandler();
                Browser.LoadingStateChanged += Browser_LoadingStateChanged;
                Browser.LoadError += Browser_LoadError;
                Browser.LifeSpanHandler = new ChromeLifeSpanHandler();
                Grid.SetRow(Browser, 1);
                mainGrid.Children.Add(Browser);
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "IPMNotificationHeader");
            }
        }

        /// <summary>
        /// Navigates by setting Address and does nothing if the browser was never created.
        /// </summary>
        internal void LoadUrl(string url)
        {
            try
            {
                if (Browser != null)
                {
                    Browser.Address = url;
                }
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "LoadUrl");
            }
        }

        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            try
            {
                // Aborted loads of any address other than ipmUrl are ignored; every other error,
                // including an aborted load of ipmUrl itself, marks the error and closes the
                // window.
                if (ipmUrl != e.FailedUrl && e.ErrorCode == CefErrorCode.Aborted) return;

                IsBrowserLoadingError = true;
                // CefSharp raises these events off the UI thread, so window changes go through the
                // Dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    ButtonClose_Click(null, null);
                });
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "IPMNotificationHeader => Browser_LoadError");
            }
        }

        private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            try
            {
                // Runs for every navigation that finishes, not just the first one.
                if (!e.IsLoading && !IsBrowserLoadingError)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.ShowInTaskbar = true;
                        headerGrid.Visibility = Visibility.Visible;
                        myself.Background = (Brush)bc.ConvertFrom("#FFFFFF");
                        mainGrid.Visibility = Visibility.Visible;
                        myself.Visibility = Visibility.Visible;
                        // The border is added only when none is present in root, so repeated loads
                        // do not stack rectangles.
                        if (rect == null || !root.Children.Contains(rect))
                        {
                            rect = new Rectangle();
                            rect.Name = "rectBorder";
                            rect.Stroke = (Brush)bc.ConvertFrom("#232B2E");
                            rect.StrokeThickness = 1;
                            root.Children.Add(rect);
                        }

                        // Setting Topmost and then clearing it pulls the window in front once
                        // without pinning it above other windows.
                        this.Topmost = true;
                        this.WindowState = WindowState.Normal;
                        this.Opacity = 100;
                        this.Activate();
                        this.Focus();
                        this.Topmost = false;
                        
                    });
                }

            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "IPMNotificationHeader => Browser_LoadingStateChanged");
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "IPMNotificationHeader => ButtonClose_Click");
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not pressed; that case is caught and
                // logged.
                this.DragMove();
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "IPMNotificationHeader => Window_MouseLeftButtonDown");
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F10 Key disabled
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "IPMNotificationHeader => Window_KeyDown");
            }
        }
    }
}
