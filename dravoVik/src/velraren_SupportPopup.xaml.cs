/*
 * Support popup laid over the dashboard. It takes the dashboard's size and exposes it as a
 * bindable Dashboard property for its markup. Its handlers only close it, drag it and swallow
 * system keys.
 */
using System;
using System.Windows;
using System.ComponentModel;
using dravoVik.ModelHelper;
using velraren.ModelHelper;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_SupportPopup.xaml
    /// </summary>
    public partial class velraren_SupportPopup : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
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

        public velraren_SupportPopup(velrarenDashboard _dashboard)
        {
            try
            {
                // Dashboard is assigned before DataContext and InitializeComponent, so bindings to
                // it have a value when the markup loads. A null dashboard gets through this step
                // but throws when its size is read; that is only logged, and the popup keeps its
                // default size.
                this.Dashboard = _dashboard;

                this.DataContext = this;
                InitializeComponent();

                this.ShowInTaskbar = false;

                this.Height = _dashboard.ActualHeight;
                this.Width = _dashboard.ActualWidth;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_SupportPopup");
            }
        }

        private void btnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close raises the window's closing events; an exception from them is only logged.
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_SupportPopup => btnClosePopup_Click");
            }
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
                Helper.WriteLogEntries(ex, "velraren_SupportPopup => Window_MouseLeftButtonDown");
            }
            
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Key.System covers any key pressed as a system key, such as with Alt held, so
                // every such key is swallowed here.
                if (e.Key == System.Windows.Input.Key.System)
                { // Removes the Alt+Space
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_SupportPopup => Window_KeyDown");
            }

        }

    }
}
