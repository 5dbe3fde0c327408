using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using dravoVik.CustomControl;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged, IComponentConnector, IStyleConnector
    {
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/CalteNex;component/avastdashboard.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate _CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.VelrarenAntiTrackMainWindow = (velrarenDashboard)target;
				this.VelrarenAntiTrackMainWindow.Closing += new CancelEventHandler(this.MainWindow_Closing);
				this.VelrarenAntiTrackMainWindow.Loaded += new RoutedEventHandler(this.velraren_Loaded);
				this.VelrarenAntiTrackMainWindow.SizeChanged += new SizeChangedEventHandler(this.MainWindow_SizeChanged);
				this.VelrarenAntiTrackMainWindow.KeyDown += new KeyEventHandler(this.Window_KeyDown);
				return;
			case 2:
				this.LayoutRoot = (Grid)target;
				return;
			case 3:
				((Grid)target).MouseLeftButtonDown += new MouseButtonEventHandler(this.Window_MouseLeftButtonDown);
				return;
			case 4:
				this.OfficialVelrarenLogo = (Label)target;
				return;
			case 5:
				this.IPM234ContainerHeader = (Grid)target;
				return;
			case 6:
				this.btnTestExecuteIPM = (Button)target;
				this.btnTestExecuteIPM.Click += new RoutedEventHandler(this.btnTestExecuteIPM_Click);
				return;
			case 7:
				this.SupportButtonMark = (Button)target;
				this.SupportButtonMark.Click += new RoutedEventHandler(this.lnkSupport_Click);
				return;
			case 8:
				this.WindowButtonMinimize = (Button)target;
				this.WindowButtonMinimize.Click += new RoutedEventHandler(this.btnMinimizeApp_Click);
				return;
			case 9:
				this.ButtonClose = (Button)target;
				this.ButtonClose.Click += new RoutedEventHandler(this.btnCloseApp_Click);
				return;
			case 10:
				this.EllaLio_TabControl = (TabControl)target;
				this.EllaLio_TabControl.SelectionChanged += new SelectionChangedEventHandler(this.EllaLio_TabControl_SelectionChanged);
				return;
			case 11:
				this.tabItmDashboard = (TabItem)target;
				return;
			case 12:
				this.lnkViewAllTrackingActivity = (Hyperlink)target;
				this.lnkViewAllTrackingActivity.Click += new RoutedEventHandler(this.lnkViewAllTrackingActivity_Click);
				return;
			case 13:
				this.DefaultPotentialTrackingActivitMessage = (StackPanel)target;
				return;
			case 14:
				this.lstPotentialTrackingActivityList = (ListBox)target;
				this.lstPotentialTrackingActivityList.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(this.lstPotentialTrackingActivityList_ScrollChanged));
				return;
			case 17:
				this.pnlTrackingDetails = (StackPanel)target;
				return;
			case 18:
				this.lstTopFiveTrackingSites = (ListBox)target;
				return;
			case 19:
				this.pnlEmptyTrackingDetails = (StackPanel)target;
				return;
			case 20:
				this.txtTotalTrackingAttempt = (TextBlock)target;
				return;
			case 21:
				this.txtYearTrackingAttempt = (TextBlock)target;
				return;
			case 22:
				this.txtMonthTrackingAttempt = (TextBlock)target;
				return;
			case 23:
				this.txtWeekTrackingAttempt = (TextBlock)target;
				return;
			case 24:
				this.txtTodayTrackingAttempt = (TextBlock)target;
				return;
			case 25:
				this.privacyActivationIndicator = (CircularIndicator)target;
				return;
			case 26:
				this.privacyActivationScore = (TextBlock)target;
				return;
			case 27:
				this.btnImprovePrivacyCondition = (Button)target;
				this.btnImprovePrivacyCondition.Click += new RoutedEventHandler(this.btnImprovePrivacyCondition_Click);
				return;
			case 28:
				this.IPM234ContainerPrivacyScore = (Grid)target;
				return;
			case 29:
				this.txtTotalCookiesCleared = (Run)target;
				return;
			case 30:
				this.tabItmBrowsers = (TabItem)target;
				return;
			case 31:
				this.cntCntrlBrowserIE = (ContentControl)target;
				return;
			case 32:
				this.lblBrowsersStatusIE = (Label)target;
				return;
			case 33:
				this.tglBrowsersIE = (ToggleButton)target;
				this.tglBrowsersIE.Click += new RoutedEventHandler(this.tglBrowsersObfuscation_Click);
				return;
			case 34:
				this.cntCntrlBrowserCH = (ContentControl)target;
				return;
			case 35:
				this.lblBrowsersStatusCH = (Label)target;
				return;
			case 36:
				this.tglBrowsersCH = (ToggleButton)target;
				this.tglBrowsersCH.Click += new RoutedEventHandler(this.tglBrowsersObfuscation_Click);
				return;
			case 37:
				this.cntCntrlBrowserFF = (ContentControl)target;
				return;
			case 38:
				this.lblBrowsersStatusFF = (Label)target;
				return;
			case 39:
				this.tglBrowsersFF = (ToggleButton)target;
				this.tglBrowsersFF.Click += new RoutedEventHandler(this.tglBrowsersObfuscation_Click);
				return;
			case 40:
				this.cntCntrlBrowserEdge = (ContentControl)target;
				return;
			case 41:
				this.lblBrowsersStatusEdge = (Label)target;
				return;
			case 42:
				this.tglBrowsersEdge = (ToggleButton)target;
				this.tglBrowsersEdge.Click += new RoutedEventHandler(this.tglBrowsersObfuscation_Click);
				return;
			case 43:
				this.cntCntrlBrowserOpera = (ContentControl)target;
				return;
			case 44:
				this.lblBrowsersStatusOpera = (Label)target;
				return;
			case 45:
				this.tglBrowsersOpera = (ToggleButton)target;
				this.tglBrowsersOpera.Click += new RoutedEventHandler(this.tglBrowsersObfuscation_Click);
				return;
			case 46:
				((Hyperlink)target).Click += new RoutedEventHandler(this.lnkWhyBrowserExtension_Click);
				return;
			case 47:
				this.TextBlockYouHaveClearedCookies = (TextBlock)target;
				return;
			case 48:
				((Hyperlink)target).Click += new RoutedEventHandler(this.lnkWhatIsMyDigitalFP_Click);
				return;
			case 49:
				this.tabItmOSPrivacy = (TabItem)target;
				return;
			case 50:
				((Hyperlink)target).Click += new RoutedEventHandler(this.ManageAllPreferences_Click);
				return;
			case 51:
				this.SPListBox = (ListBox)target;
				return;
			case 52:
				((Button)target).Click += new RoutedEventHandler(this.applyChangesAndRestartPC);
				return;
			case 53:
				((Hyperlink)target).Click += new RoutedEventHandler(this.ManageAllPreferences_Click);
				return;
			case 54:
				this.IPM234ContainerSystemPrivacy = (Grid)target;
				return;
			case 55:
				this.tabItmCookieRemoval = (TabItem)target;
				return;
			case 56:
				this.btnAddRemoveCookieWhitelist = (Button)target;
				this.btnAddRemoveCookieWhitelist.Click += new RoutedEventHandler(this.btnAddRemoveCookieWhitelist_Click);
				return;
			case 57:
				this.TextBlockCookieRemovalClearedByWeek = (TextBlock)target;
				return;
			case 58:
				this.ckRmIEBrowser = (ContentControl)target;
				return;
			case 59:
				this.TextBlockIECookieCount = (TextBlock)target;
				return;
			case 60:
				this.btnClearDataIE = (Button)target;
				this.btnClearDataIE.Click += new RoutedEventHandler(this.btnClearDataIE_Click);
				return;
			case 61:
				this.ckRmChromeBrowser = (ContentControl)target;
				return;
			case 62:
				this.TextBlockChromeCookieCount = (TextBlock)target;
				return;
			case 63:
				this.btnClearDataChrome = (Button)target;
				this.btnClearDataChrome.Click += new RoutedEventHandler(this.btnClearDataChrome_Click);
				return;
			case 64:
				this.ckRmFirefoxBrowser = (ContentControl)target;
				return;
			case 65:
				this.TextBlockFirefoxCookieCount = (TextBlock)target;
				return;
			case 66:
				this.btnClearDataFirefox = (Button)target;
				this.btnClearDataFirefox.Click += new RoutedEventHandler(this.btnClearDataFirefox_Click);
				return;
			case 67:
				this.ckRmEdgeBrowser = (ContentControl)target;
				return;
			case 68:
				this.TextBlockEdgeCookieCount = (TextBlock)target;
				return;
			case 69:
				this.btnClearDataEdge = (Button)target;
				this.btnClearDataEdge.Click += new RoutedEventHandler(this.btnClearDataEdge_Click);
				return;
			case 70:
				this.ckRmOperaBrowser = (ContentControl)target;
				return;
			case 71:
				this.TextBlockOperaCookieCount = (TextBlock)target;
				return;
			case 72:
				this.btnClearDataOpera = (Button)target;
				this.btnClearDataOpera.Click += new RoutedEventHandler(this.btnClearDataOpera_Click);
				return;
			case 73:
				this.TextBlockLastWeekCookieCleared = (TextBlock)target;
				return;
			case 74:
				this.txtLastWeekCookieCleared = (Run)target;
				return;
			case 75:
				this.tabItmReport = (TabItem)target;
				return;
			case 76:
				this.c1 = (Canvas)target;
				return;
			case 77:
				this.tabControl_Reports = (TabControl)target;
				this.tabControl_Reports.SelectionChanged += new SelectionChangedEventHandler(this.tabControl_Reports_SelectionChanged);
				return;
			case 78:
				this.tabReportsTrackingActivity = (TabItem)target;
				return;
			case 79:
				this.ListBoxTrackingActivityReport = (ListBox)target;
				this.ListBoxTrackingActivityReport.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(this.ListBoxTrackingActivityReport_ScrollChanged));
				return;
			case 82:
				this.btnClearTrackingActivity = (Button)target;
				this.btnClearTrackingActivity.Click += new RoutedEventHandler(this.btnClearTrackingActivity_Click);
				return;
			case 83:
				this.tabReportsFingerprintChanges = (TabItem)target;
				return;
			case 84:
				this.ListBoxFingurePrintChangesReport = (ListBox)target;
				this.ListBoxFingurePrintChangesReport.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(this.ListBoxFingurePrintChangesReport_ScrollChanged));
				return;
			case 85:
				this.btnClearFingerprintChanges = (Button)target;
				this.btnClearFingerprintChanges.Click += new RoutedEventHandler(this.btnClearFingerprintChanges_Click);
				return;
			case 86:
				this.tabReportPrivacyScore = (TabItem)target;
				return;
			case 87:
				this.TextBlockBrowserProtection = (TextBlock)target;
				return;
			case 88:
				this.ReportPrivacyScoreBrowserProtection = (Hyperlink)target;
				this.ReportPrivacyScoreBrowserProtection.Click += new RoutedEventHandler(this.lnkRptPrvScBrowserProtection_Click);
				return;
			case 89:
				this.TextBlockUnprotectedProtection = (TextBlock)target;
				return;
			case 90:
				this.lnkRptPrvScUnprotectedProtection = (Hyperlink)target;
				this.lnkRptPrvScUnprotectedProtection.Click += new RoutedEventHandler(this.lnkRptPrvScUnprotectedProtection_Click);
				return;
			case 91:
				this.TextBlockCookieClearScheduler = (TextBlock)target;
				return;
			case 92:
				this.lnkRptPrvScCookieClearScheduler = (Hyperlink)target;
				this.lnkRptPrvScCookieClearScheduler.Click += new RoutedEventHandler(this.lnkRptPrvScCookieClearScheduler_Click);
				return;
			case 93:
				this.TextBlockCookieWhitelistEntries = (TextBlock)target;
				return;
			case 94:
				this.lnkRptPrvScCookieWhitelistEntries = (Hyperlink)target;
				this.lnkRptPrvScCookieWhitelistEntries.Click += new RoutedEventHandler(this.lnkRptPrvScCookieWhitelistEntries_Click);
				return;
			case 95:
				this.TextBlockSystemPrivacy = (TextBlock)target;
				return;
			case 96:
				this.lnkRptPrvScSystemPrivacy = (Hyperlink)target;
				this.lnkRptPrvScSystemPrivacy.Click += new RoutedEventHandler(this.lnkRptPrvScSystemPrivacy_Click);
				return;
			case 97:
				this.LabelFingerPrintPath = (Label)target;
				return;
			case 98:
				this.ReportPrivacyStatement = (TextBlock)target;
				return;
			case 99:
				this.btnSettings = (Button)target;
				this.btnSettings.Click += new RoutedEventHandler(this.btnSettings_Click);
				return;
			case 100:
				this.PrivacySettingPanel = (ScrollViewer)target;
				this.PrivacySettingPanel.Loaded += new RoutedEventHandler(this.PrivacySettingPanel_Loaded);
				this.PrivacySettingPanel.MouseRightButtonUp += new MouseButtonEventHandler(this.PrivacySettingPanel_RightMouseClick);
				return;
			case 101:
				this.AccordianPanel = (ListBox)target;
				return;
			case 102:
				((Button)target).Click += new RoutedEventHandler(this.saveAndApplyAndRestartPC);
				return;
			case 103:
				this.LoderIcon = (Label)target;
				return;
			case 104:
				this.noFreeze = (RotateTransform)target;
				return;
			case 105:
				this.SettingsScreen = (Grid)target;
				return;
			case 106:
				((Button)target).Click += new RoutedEventHandler(this.SettingsClose_Click);
				return;
			case 107:
				this.TrackingDetectionTooltip = (Button)target;
				return;
			case 108:
				this.NotifyFingerprintChangeTooltip = (Button)target;
				return;
			case 109:
				this.StartAtSystemStartupTooltip = (Button)target;
				return;
			case 110:
				this.MinimizeAtStartTooltip = (Button)target;
				return;
			case 111:
				this.ButtonUptoDate = (Button)target;
				return;
			case 112:
				((Button)target).Click += new RoutedEventHandler(this.btnUpdateMyself_Click);
				return;
			case 113:
				this.ButtonCopyToClipboard = (Button)target;
				this.ButtonCopyToClipboard.Click += new RoutedEventHandler(this.ButtonCopyToClipboard_Click);
				return;
			case 114:
				this.btnSettingsActivate = (Button)target;
				this.btnSettingsActivate.Click += new RoutedEventHandler(this.btnSettingsActivate_Click);
				return;
			case 115:
				this.notificationpanel = (ScrollViewer)target;
				this.notificationpanel.Loaded += new RoutedEventHandler(this.SettingChangedPanel_Loaded);
				this.notificationpanel.MouseRightButtonUp += new MouseButtonEventHandler(this.PrivacySettingPanel_RightMouseClick);
				return;
			case 116:
				this.SettingChangedPanel = (ListBox)target;
				return;
			case 117:
				((Button)target).Click += new RoutedEventHandler(this.BtnManageCancel_Click);
				return;
			case 118:
				this.RecommendSettingsList = (ListBox)target;
				return;
			case 119:
				((Button)target).Click += new RoutedEventHandler(this.SaveManage_Click);
				return;
			case 120:
				((Button)target).Click += new RoutedEventHandler(this.BtnManageCancel_Click);
				return;
			case 121:
				this.PopupButtonClose = (Button)target;
				return;
			default:
				this._contentLoaded = true;
				return;
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 15:
				((MenuItem)target).Click += new RoutedEventHandler(this.LinkClickCopyToClipboard);
				return;
			case 16:
				((MenuItem)target).Click += new RoutedEventHandler(this.LinkClickCopyToClipboard);
				return;
			case 80:
				((MenuItem)target).Click += new RoutedEventHandler(this.LinkClickCopyToClipboard);
				return;
			case 81:
				((MenuItem)target).Click += new RoutedEventHandler(this.LinkClickCopyToClipboard);
				return;
			default:
				return;
			}
		}
    }
}
