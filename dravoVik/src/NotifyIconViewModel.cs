/*
 * Backs the system tray menu with three localized labels and commands that show, hide or exit the
 * application. The labels are read once from Constants.Dictionary.LanguageDictionary. The commands
 * coordinate with other listeners through named, manual-reset EventWaitHandles
 * ("AV-GLOBAL_OpenAppSystemTray", "AV-GLOBAL_HideAppSystemTray", "AV-GLOBAL_CloseApplication").
 * Show and hide are gated on opposite values of the main window's Visibility, so at most one of
 * the two is enabled at a time. The constructor and the helper methods log exceptions through
 * Helper.WriteLogEntries instead of rethrowing them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using dravoVik.ModelHelper;

namespace dravoVik
{
    class NotifyIconViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the menu labels; they stay null when the language dictionary is null.
        /// </summary>
        private string _openTrackOFF;
        private string _hideTrackOFF;
        private string _quitTrackOFF;

        public string OpenTrackOFF
        {
            get
            {
                return _openTrackOFF;
            }
            set
            {
                _openTrackOFF = value;
                OnPropertyChanged("OpenTrackOFF");
            }
        }

        public string HideTrackOFF
        {
            get
            {
                return _hideTrackOFF;
            }
            set
            {
                _hideTrackOFF = value;
                OnPropertyChanged("HideTrackOFF");
            }
        }

        public string QuitTrackOFF
        {
            get
            {
                return _quitTrackOFF;
            }
            set
            {
                _quitTrackOFF = value;
                OnPropertyChanged("QuitTrackOFF");
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// A lookup that throws is logged; labels assigned before it keep their values and the
        /// later ones stay null.
        /// </summary>
        public NotifyIconViewModel()
        {
            try
            {
                if (Constants.Dictionary.LanguageDictionary != null)
                {
                    OpenTrackOFF = Convert.ToString(Constants.Dictionary.LanguageDictionary["OpenTrackOFF"]);
                    HideTrackOFF = Convert.ToString(Constants.Dictionary.LanguageDictionary["HideTrackOFF"]);
                    QuitTrackOFF  = Convert.ToString(Constants.Dictionary.LanguageDictionary["QuitTrackOFF"]);
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "NotifyIconViewModel"); }
        }

        /// <summary>
        /// Shows a window, if none is already open.
        /// </summary>
        public ICommand ShowWindowCommand
        {
            // Each read builds a new DelegateCommand, so a binding keeps the instance it read and
            // reads share no state.
            get
            {
                // With no application or main window, the null-conditional chain yields null,
                // which is not Visibility.Hidden, so the command is disabled; a Collapsed window
                // also disables it.
                return new DelegateCommand
                {
                    CanExecuteFunc = () => Application.Current?.MainWindow?.Visibility == Visibility.Hidden,
                    CommandAction = () =>
                    {
                        // Constructing an EventWaitHandle with a name opens the existing
                        // system-wide event if there is one; because it is manual-reset, Set
                        // leaves it signalled until it is reset.
                        EventWaitHandle syncEvent2 = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_OpenAppSystemTray");
                        syncEvent2.Set();

                        // SetApplicationToFront is reached only when a main window exists, and it
                        // sets the same open event itself before showing the window.
                        if (Application.Current != null && Application.Current.MainWindow != null)
                        {
                            SetApplicationToFront();
                        }
                    },
                };
            }
        }

        /// <summary>
        /// It has no CanExecuteFunc, so it is always enabled, unlike ShowWindowCommand.
        /// </summary>
        public ICommand DisplayApplicationToFrontCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = () =>
                    {
                        SetApplicationToFront();
                    }
                };
            }
        }

        /// <summary>
        /// Hides the main window. This command is only enabled if a window is opened.
        /// </summary>
        public ICommand HideWindowCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CanExecuteFunc = () => Application.Current?.MainWindow?.Visibility == Visibility.Visible,
                    CommandAction = HideVelraren
                };
            }
        }

        /// <summary>
        /// Shuts down the application.
        /// </summary>
        public ICommand ExitApplicationCommand
        {
            get
            {
                // Always enabled; its only effect is setting the named close event through
                // RestoreAll, and no shutdown call is made here.
                return new DelegateCommand { CommandAction = () => { RestoreAll(); } };
            }
        }



        private static void SetApplicationToFront()
        {
            try
            {
                EventWaitHandle syncEvent = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_OpenAppSystemTray");
                syncEvent.Set();

                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    // Turns taskbar display back on and resets the state to Normal, so a minimized
                    // or taskbar-hidden window is restored.
                    Application.Current.MainWindow.ShowInTaskbar = true;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // The continuation runs after a 500 ms delay on the synchronization context
                    // captured here, so the window calls happen on the calling UI thread.
                    // FromCurrentSynchronizationContext throws if the caller has no context, and
                    // the catch logs that.
                    System.Threading.Tasks.Task.Factory.StartNew(() => { Thread.Sleep(500); }).ContinueWith((prev) =>
                    {
                        Application.Current.MainWindow.Activate();
                        Application.Current.MainWindow.Focus();
                        // Setting Topmost to true and straight back to false raises the window
                        // above others without leaving it pinned on top.
                        Application.Current.MainWindow.Topmost = true;
                        Application.Current.MainWindow.Topmost = false;
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "NotifyIconViewModel => SetApplicationToFront");
            }
        }

        public void RestoreAll()
        {
            try
            {
                EventWaitHandle syncEvent2 = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_CloseApplication");
                syncEvent2.Set();
            }
            catch (Exception exp)
            {
                Helper.WriteLogEntries(exp, "NotifyIconViewModel => RestoreAll");
            }
        }

        /// <summary>
        /// Kills every running process with the given name. If one Kill throws, the loop stops, the
        /// remaining processes are left alone and the error is logged.
        /// </summary>
        public void StopNetfilter()
        {
            try
            {
                foreach (Process p in Process.GetProcessesByName("VelrarenAntiTrackPremiumFilter"))
                {
                    p.Kill();
                }
            }
            catch(Exception ex)
            {
                Helper.WriteLogEntries(ex, "NotifyIconViewModel => StopNetfilter");
            }
        }


        private static void HideVelraren()
        {
            try
            {
                // With no current application this access throws; the error is logged and the hide
                // event is not set.
                if (Application.Current.Windows != null)
                {
                    // Every window the application owns is hidden, not only the main window.
                    foreach (var window in Application.Current.Windows)
                    {
                        (window as Window).Hide();
                    }
                }
                // The event is set after hiding, so any waiter finds the windows already hidden.
                EventWaitHandle syncEvent1 = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_HideAppSystemTray");
                syncEvent1.Set();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "NotifyIconViewModel => HideVelraren");
            }
         }
    }
}
