/*
 * Dialog that returns the user's choice to the code that opened it with ShowDialog: true from
 * Next, false from Cancel. Pressing the left mouse button drags the window. Each handler logs any
 * exception through Helper.WriteLogEntries, tagged with the handler name, instead of letting it
 * propagate.
 */
using dravoVik.ModelHelper;
using System;
using System.Windows;
using System.Windows.Input;

namespace velraren
{
    /// <summary>
    /// Interaction logic for velrarenRunning.xaml
    /// </summary>
    public partial class velrarenRunning : Window
    {

        #region Variables

        ModelHelper.ConfigKeyHelper configKeyHelper = new ModelHelper.ConfigKeyHelper();

        #endregion Variables

        public velrarenRunning()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // WPF allows DialogResult only on a window opened with ShowDialog and otherwise
                // throws InvalidOperationException, which the catch logs.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_Running => btnNext_Click");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = false;
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_Running => btnCancel_Click");
            }
        }

        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not pressed,
                // so the failure is logged rather than raised.
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLio_Running => Setting_MouseLeftButtonDown");
            }
        }
    }
}
