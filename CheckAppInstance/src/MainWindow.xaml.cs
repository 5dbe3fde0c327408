/*
 * On startup the window hides itself, signals a named event that other processes can wait on, then
 * ends its own process.
 */
using System.Windows;
using System.Diagnostics;
using System.Threading;

namespace CheckAppInstance
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            try
            {
                this.WindowState = WindowState.Minimized;
                this.ShowInTaskbar = false;

                // The name joins this handle to any existing event of that name; manual reset
                // leaves it signaled for every waiter.
                EventWaitHandle evHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_CloseApplication");
                evHandle.Set();
                Process.GetCurrentProcess().Kill();
            }
            finally { Process.GetCurrentProcess().Kill(); }
            
        }
    }
}
