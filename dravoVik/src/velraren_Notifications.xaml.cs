/*
 * Modal notification window that shows a title and a message, with a tri-state flag for the
 * notification type, and turns each URL found in the message into a hyperlink. The constructor
 * sets the binding source, sizes the window to the dashboard, maps the type, sets TitleStr and
 * MessageStr, and only then builds the message inlines, which read MessageStr. Clicking a
 * generated link opens it in a browser on a background task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows.Navigation;
using dravoVik.ModelHelper;
using dravoVik.Models;
using System.Text.RegularExpressions;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_Notifications.xaml
    /// </summary>
    public partial class velraren_Notifications : Window, INotifyPropertyChanged
    {
        private bool isCloseClickHandle = false;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private string _TitleStr;
        public string TitleStr
        {
            get
            {
                return _TitleStr;
            }
            set
            {
                _TitleStr = value;
                OnPropertyChanged("TitleStr");
            }
        }

        private string _MessageStr;
        public string MessageStr
        {
            get
            {
                return _MessageStr;
            }
            set
            {
                _MessageStr = value;
                OnPropertyChanged("MessageStr");
            }
        }

        /// <summary>
        /// Tri-state: null for Info, false for Warning, true for Error; any other type leaves it
        /// null.
        /// </summary>
        private bool? _isErrorNotification;
        public bool? IsErrorNotification
        {
            get
            {
                return _isErrorNotification;
            }
            set
            {
                _isErrorNotification = value;
                OnPropertyChanged("IsErrorNotification");
            }
        }

        private velrarenDashboard _dashboard;
        public velrarenDashboard Dashboard
        {
            get
            {
                return _dashboard;
            }
            set
            {
                _dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }
        /// <summary>
        /// With isParentDashboard true, _parentPopup must be the dashboard, or the cast throws. A
        /// null Dashboard skips the sizing step and the window keeps its default size. The cast
        /// failure is only logged.
        /// </summary>
        public velraren_Notifications(object _parentPopup, string _title, string _message, NotificationsType _notification, bool isParentDashboard = false, velrarenDashboard dashboard = null, string linkName = "here")
        {
            try
            {
                // DataContext is set before InitializeComponent so markup bindings resolve to this
                // window.
                this.DataContext = this;
                InitializeComponent();

                Dashboard = isParentDashboard ? (velrarenDashboard)_parentPopup : dashboard;
                this.ShowInTaskbar = false;

                if (Dashboard != null)
                {
                    this.Height = Dashboard.ActualHeight;
                    this.Width = Dashboard.ActualWidth;
                }

                this.isCloseClickHandle = false;

                switch (_notification)
                {
                    case NotificationsType.Info:
                        IsErrorNotification = null;
                        break;

                    case NotificationsType.Warning:
                        IsErrorNotification = false;
                        break;

                    case NotificationsType.Error:
                        IsErrorNotification = true;
                        break;
                }
                TitleStr = _title;
                MessageStr = _message;

                // Runs last because it reads MessageStr, which is set just above.
                NotificationMessageGeneration(linkName);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_Notifications");
            }
        }

        private void NotificationMessageGeneration(string linkName)
        {
            try
            {
                // Cleared first, so a null MessageStr, which makes Matches throw, leaves the block
                // empty; the exception is logged.
                TextBlockMessage.Inlines.Clear();

                const string StrPattern = @"((https?|ftp|file)\://|www.)[A-Za-z0-9\.\-]+(/[A-Za-z0-9\?\&\=;\+!#'\(\)\*\-\._~%]*)*";
                Regex urlRegex = new Regex(StrPattern, RegexOptions.IgnoreCase);
                MatchCollection urlRegexMatches = urlRegex.Matches(MessageStr);
                if (urlRegexMatches.Count > 0)
                {
                    string[] srcArray = urlRegex.Replace(MessageStr, "~-~").Split(new string[] { "~-~" }, StringSplitOptions.None);
                    for (int cnt = 0; cnt < srcArray.Count(); cnt++)
                    {
                        if (!string.IsNullOrWhiteSpace(srcArray[cnt]))
                        {
                            Run _anchor = new Run();
                            _anchor.Name = String.Format("Run{0}", cnt);
                            _anchor.Text = String.Format("{0}", srcArray[cnt]);
                            TextBlockMessage.Inlines.Add(_anchor);
                        }

                        // With n matches only pieces 0 to n-1 are followed by a link; the final
                        // piece is text only.
                        if (cnt < urlRegexMatches.Count)
                        {
                            Run _anchorHere = new Run(linkName);
                            _anchorHere.Name = String.Format("RunHere{0}", cnt);
                            Hyperlink _hyperlink = new Hyperlink(_anchorHere)
                            {
                                Name = String.Format("HyperLink{0}", cnt),
                                NavigateUri = new Uri(urlRegexMatches[cnt].Value, UriKind.RelativeOrAbsolute),
                            };
                            _hyperlink.RequestNavigate += hyperlink_RequestNavigate;
                            // When the link text is the localized "ClickHereToGetMoreAssistance"
                            // phrase, the link starts on its own line. The lookup throws if
                            // LanguageDictionary is null; the rest of the message is then not
                            // built.
                            if (linkName == Convert.ToString(Constants.Dictionary.LanguageDictionary["ClickHereToGetMoreAssistance"]))
                            {
                                LineBreak br = new LineBreak();
                                TextBlockMessage.Inlines.Add(br);
                            }
                            TextBlockMessage.Inlines.Add(_hyperlink);
                        }
                    }
                }
                else
                {
                    // With no URL, the whole message becomes one inline text run.
                    TextBlockMessage.Inlines.Add(MessageStr);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_Notifications => NotificationMessageGeneration");
            }
        }

        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Marking the event handled stops it from routing any further.
                e.Handled = true;

                // The URI is read from the link that raised the event; a source that is not a
                // Hyperlink gives a null reference, which is only logged.
                string NavigateUri = Convert.ToString((e.OriginalSource as Hyperlink).NavigateUri);

                velrarenHelper velrarenHelper = new velrarenHelper();

                // The browser is launched on a background task so the dialog stays responsive.
                Task.Factory.StartNew(() =>
                {
                    velrarenHelper.LaunchBrowserForSearch(NavigateUri);
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_Notifications => hyperlink_RequestNavigate");
            }
        }

        private void CloseMe(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is set before Close, so it is already true when the Closing event runs.
                this.isCloseClickHandle = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_Notifications => CloseMe");
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button was released before it runs; that is only
                // logged.
                DragMove();
            }catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_Notifications => Window_MouseLeftButtonDown");
            }
            
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Any key reported as a system key is swallowed, not only Alt+Space.
                if (e.Key == System.Windows.Input.Key.System)// Removes the Alt+Space
                    e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_Notifications => Window_KeyDown");
            }

        }

    }
}
