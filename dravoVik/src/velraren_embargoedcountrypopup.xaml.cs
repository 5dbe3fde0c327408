/*
 * Shows a modal notice sized to the dashboard that opened it, with one close button. That button
 * ends the dialog with a true result. Alt-modified keys are swallowed so system shortcuts cannot
 * bypass the button. Any constructor or handler failure is logged instead of thrown.
 */
using dravoVik.ModelHelper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_EmbargoedCountryPopup.xaml
    /// </summary>
    public partial class velraren_EmbargoedCountryPopup : Window, INotifyPropertyChanged
    {
        #region Property
        private velrarenDashboard _dashboard;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        public velrarenDashboard Dashboard
        {
            get { return _dashboard; }
            set { _dashboard = value; OnPropertyChanged("Dashboard"); }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Unlike the activation alert, this window copies the dashboard's Height and Width rather
        /// than its ActualHeight and ActualWidth. Those values are NaN when the dashboard's size
        /// was never set explicitly. Dashboard is assigned before InitializeComponent, so bindings
        /// see it when they first resolve. A null dashboard is logged, but Dashboard has already
        /// been set to null by then.
        /// </summary>
        public velraren_EmbargoedCountryPopup(velrarenDashboard _dashboard)
        {
            try
            {
                this.DataContext = this;
                Dashboard = _dashboard;
                InitializeComponent();
                this.Height = _dashboard.Height;
                this.Width = _dashboard.Width;
                this.ShowInTaskbar = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_EmbargoedCountryPopup");
            }
        }
        #endregion
        #region Event Handler
        private void btnEmbargoedClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult is valid only for a window opened with ShowDialog.
                // Otherwise the exception is logged and Close is skipped.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_EmbargoedCountryPopup => btnEmbargoedClose_Click");
            }
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Alt combinations arrive as Key.System. Handling them keeps them from routing
                // further.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_EmbargoedCountryPopup => Window_KeyDown");
            }
        }
        #endregion

    }
}
