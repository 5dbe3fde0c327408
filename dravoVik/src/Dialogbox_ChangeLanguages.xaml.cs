/*
 * Popup window that takes the dashboard's current size, binds its XAML to itself, closes on its
 * button and can be dragged with the left mouse button.
 */
using System;
using System.Windows;
using System.Windows.Input;
using dravoVik.ModelHelper;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenLanguagePopup.xaml
    /// </summary>
    public partial class velrarenLanguagePopup : Window
    {
        private velrarenDashboard _dashboard;

        public velrarenDashboard Dashboard
        {
            get { return _dashboard; }
            set { _dashboard = value; }
        }


        public velrarenLanguagePopup(velrarenDashboard _dashboard, ResourceDictionary _languageDictionary)
        {
            Dashboard = _dashboard;
            // Set before InitializeComponent so XAML bindings resolve against this window, for
            // example its Dashboard property, as they are created.
            this.DataContext = this;
            InitializeComponent();
            // The size is copied once from the dashboard's rendered size, so later resizes of the
            // dashboard are not followed.
            this.Height = _dashboard.ActualHeight;
            this.Width = _dashboard.ActualWidth;
        }

        private void btnCloseMe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VelrarenLanguagePopup => btnCloseMe_Click");
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        { this.DragMove(); }
    }
}
