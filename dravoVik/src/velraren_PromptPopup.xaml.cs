/*
 * Shows a modal prompt with one text box over a parent window, and when the configured action is
 * "ValidateActivationKeyForVPN" it checks the entered key and stores it. The constructor takes the
 * header, placeholder and button texts and exposes them as properties that raise change
 * notifications, with the window as its own binding source. The OK handler validates the input,
 * then writes an accepted key to the current user's registry and to the config helper. It reports
 * each outcome in a notification dialog owned by the parent. Closing paths can show the parent
 * again and set a false dialog result, logging any exception instead of rethrowing.
 */
using System;
using System.Windows;
using dravoVik.ModelHelper;
using dravoVik.Models;


namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_PromptPopup.xaml
    /// </summary>
    public partial class velraren_PromptPopup : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region UI Properties

        private string _Header1;
        private string _Header2;
        private string _Header3;
        private string _InputGhost;
        private string _ButtonContent;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged with a literal name that must match the property name
        /// exactly or bound text will not refresh; there is no equality check, so assigning the
        /// same value still notifies.
        /// </summary>
        public string Header1
        {
            get { return _Header1; }
            set
            {
                _Header1 = value;
                OnPropertyChanged("Header1");
            }
        }

        public string Header2
        {
            get { return _Header2; }
            set
            {
                _Header2 = value;
                OnPropertyChanged("Header2");
            }
        }

        public string Header3
        {
            get { return _Header3; }
            set
            {
                _Header3 = value;
                OnPropertyChanged("Header3");
            }
        }

        public string InputGhost
        {
            get { return _InputGhost; }
            set
            {
                _InputGhost = value;
                OnPropertyChanged("InputGhost");
            }
        }

        public string ButtonContent
        {
            get { return _ButtonContent; }
            set
            {
                _ButtonContent = value;
                OnPropertyChanged("ButtonContent");
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Selects the branch in btnOK_Click; any value other than "ValidateActivationKeyForVPN"
        /// makes the OK button do nothing.
        /// </summary>
        private string Functionality = string.Empty;
        /// <summary>
        /// Held as object but cast to Window wherever used, so a non-Window argument fails in the
        /// constructor with an InvalidCastException.
        /// </summary>
        private object ParentPopup = null;
        private bool IsParentToShowAgain = false;
        /// <summary>
        /// Source of the localized titles and messages, looked up by key for each notification.
        /// </summary>
        private ResourceDictionary languageDictionary = null;

        #endregion

        #region Constructor

        public velraren_PromptPopup(string _Functionality, object _ParentPopup, ResourceDictionary _languageDictionary, string _Header1Text, string _Header2Text, string _Header3Text, string _InputGhostText,
            string _ButtonContentText,bool isParentToShowAgain)
        {
            // DataContext is set before InitializeComponent so bindings in the markup resolve
            // against this window as soon as they are created.
            this.DataContext = this;
            InitializeComponent();
            ParentPopup = _ParentPopup;
            // Copies the parent's current rendered size so the prompt matches it exactly.
            this.Height = ((Window)ParentPopup).ActualHeight;
            this.Width = ((Window)ParentPopup).ActualWidth;
            languageDictionary = _languageDictionary;
            this.Header1 = _Header1Text;
            this.Header2 = _Header2Text;
            this.Header3 = _Header3Text;
            this.InputGhost = _InputGhostText;
            this.ButtonContent = _ButtonContentText;
            Functionality = _Functionality;
            IsParentToShowAgain = isParentToShowAgain;
        }

        #endregion

        #region Events


        /// <summary>
        /// Shows the parent again when requested, then closes with a false result; any exception
        /// from these steps is logged rather than rethrown.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsParentToShowAgain)
                    (ParentPopup as Window).Show();
                
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_PromptPopup => btnClose_Click");
            }
        }

        /// <summary>
        /// The two input checks are independent ifs, but they cannot both fire: an empty key
        /// contains no space. For example, "" gets only the empty-key warning, and "AB C" gets only
        /// the space warning.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (Functionality)
                {
                    case "ValidateActivationKeyForVPN":
                        {
                            // The wait cursor is set here and is reset to the arrow on every
                            // branch of this case, but not when an exception jumps to the catch.
                            this.Cursor = System.Windows.Input.Cursors.Wait;

                            string enteredKey = this.txtUserInput.Text;
                            bool isActivatonKeyValid = true;

                           

                            velraren_Notifications NotificationsPopup;
                            // WPF's TextBox.Text is an empty string rather than null when nothing
                            // was typed, so this catches an untouched box.
                            if (string.IsNullOrEmpty(enteredKey))
                            {
                                isActivatonKeyValid = false;
                                this.DialogResult = false;
                                NotificationsPopup = new velraren_Notifications(this, Convert.ToString(this.languageDictionary["ALERTActionRequired"]), Convert.ToString(this.languageDictionary["PleaseEnterAValidActivationKey"]), NotificationsType.Warning, false, null);
                                NotificationsPopup.Owner = (Window)ParentPopup;
                                NotificationsPopup.ShowDialog();

                            }

                            if (enteredKey.Contains(" "))
                            {
                                isActivatonKeyValid = false;
                                this.DialogResult = false;
                                NotificationsPopup = new velraren_Notifications(this, Convert.ToString(this.languageDictionary["ALERTActionRequired"]), Convert.ToString(this.languageDictionary["OopsItAppearsYouHaveASpaceInTheTextBox"]), NotificationsType.Warning, false, null);
                                NotificationsPopup.Owner = (Window)ParentPopup;
                                // Here, unlike the empty-key branch, the prompt is hidden before
                                // the warning appears, so only the notification stays visible over
                                // the parent.
                                this.Hide();
                                NotificationsPopup.ShowDialog();

                            }


                            // Set to false by either check above; only a non-empty key with no
                            // spaces reaches the server-side check.
                            if (isActivatonKeyValid)
                            {
                                velraren.ModelHelper.ConfigKeyHelper oConfigKeyHelper = new velraren.ModelHelper.ConfigKeyHelper();

                                bool isKeyValid = VPNHelper.IsActivationKeyValid(enteredKey);

                                

                                if (isKeyValid)
                                {
                                    
                                        // The subkey is opened writable so SetValue can succeed,
                                        // and it is created under HKEY_CURRENT_USER when it does
                                        // not exist yet.
                                        var velrarenTimeV2Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                                        if(velrarenTimeV2Key  == null)
                                            velrarenTimeV2Key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);

                                        if (velrarenTimeV2Key != null)
                                        {
                                            velrarenTimeV2Key.SetValue(Constants.ConfigKey.ActivationKey, enteredKey);
                                            velrarenTimeV2Key.Close();
                                        }

                                        // The key is saved a second time through the config
                                        // helper, so it is stored both there and in the registry.
                                        oConfigKeyHelper.Update(Constants.ConfigKey.ActivationKey, enteredKey);
                                        
                                    // A true result tells the caller, after ShowDialog returns,
                                    // that activation succeeded.
                                    this.DialogResult = true;
                                    NotificationsPopup = new velraren_Notifications(this, Convert.ToString(this.languageDictionary["VPNActivated"]), Convert.ToString(this.languageDictionary["YourVPNServiceIsNowActivated"]), NotificationsType.Info, false, null);
                                    NotificationsPopup.Owner = (Window)ParentPopup;
                                    NotificationsPopup.ShowDialog();
                                }
                                else
                                {
                                    this.DialogResult = false;
                                    NotificationsPopup = new velraren_Notifications(this, Convert.ToString(this.languageDictionary["ALERTActionRequired"]), Convert.ToString(this.languageDictionary["PleaseEnterAValidActivationKey"]), NotificationsType.Warning, false, null);
                                    NotificationsPopup.Owner = (Window)ParentPopup;
                                    NotificationsPopup.ShowDialog();
                                }

                                this.Cursor = System.Windows.Input.Cursors.Arrow;

                            }


                            else
                            {
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                            }

                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_SupportPopup => btnOK_Click");
            }
        }



        #endregion

        /// <summary>
        /// Runs on every close path, including after btnClose_Click, so the parent is shown again
        /// and the result is set to false here as well; any exception is logged.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (IsParentToShowAgain)
                    (ParentPopup as Window).Show();
                this.DialogResult = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_PromptPopup => Window_Closing");
            }

        }

    }
}
