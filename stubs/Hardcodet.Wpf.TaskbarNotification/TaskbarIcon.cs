// Stand-in for the WPF tray icon (Hardcodet.Wpf.TaskbarNotification, a build with the members the
// main app calls): there is no system tray here. It keeps the icon's settings, shows a custom
// balloon in a popup at the bottom right of the screen until its timeout, and tells a balloon which
// icon it belongs to. Plain balloon tips have no tray to show in and are dropped.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon { None, Info, Warning, Error }

    public enum BalloonPosition { BottomRight, Mouse }

    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>Set while an in-product message is showing, so no other balloon is opened over it.</summary>
        public static bool IsIPMOpen { get; set; }

        /// <summary>Set when the report tab is to be selected once the window is shown from the tray.</summary>
        public static bool IsReportTabSelected { get; set; }

        public static readonly DependencyProperty ParentTaskbarIconProperty =
            DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject d) => (TaskbarIcon)d?.GetValue(ParentTaskbarIconProperty);

        public static void SetParentTaskbarIcon(DependencyObject d, TaskbarIcon value) => d.SetValue(ParentTaskbarIconProperty, value);

        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register(nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon));

        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(TaskbarIcon));

        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon));

        public static readonly DependencyProperty LeftClickCommandProperty =
            DependencyProperty.Register(nameof(LeftClickCommand), typeof(ICommand), typeof(TaskbarIcon));

        public ImageSource IconSource
        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        public ICommand LeftClickCommand
        {
            get { return (ICommand)GetValue(LeftClickCommandProperty); }
            set { SetValue(LeftClickCommandProperty, value); }
        }

        public Popup CustomBalloon { get; private set; }

        public bool IsDisposed { get; private set; }

        private DispatcherTimer balloonCloseTimer;

        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout, BalloonPosition position = BalloonPosition.BottomRight)
        {
            CloseBalloon();
            SetParentTaskbarIcon(balloon, this);
            // The popup is anchored one pixel inside the bottom-right corner of the screen's work
            // area, not at the tray icon's location, as Hardcodet places it.
            var area = SystemParameters.WorkArea;
            CustomBalloon = new Popup
            {
                Child = balloon,
                AllowsTransparency = true,
                PopupAnimation = animation,
                StaysOpen = true,
                Placement = position == BalloonPosition.Mouse ? PlacementMode.Mouse : PlacementMode.AbsolutePoint,
                HorizontalOffset = area.Right - 1,
                VerticalOffset = area.Bottom - 1,
                IsOpen = true
            };
            balloonCloseTimer = new DispatcherTimer();
            balloonCloseTimer.Tick += (s, e) => CloseBalloon();
            if (timeout.HasValue)
            {
                balloonCloseTimer.Interval = TimeSpan.FromMilliseconds(timeout.Value);
                balloonCloseTimer.Start();
            }
        }

        public void ResetBalloonCloseTimer()
        {
            if (balloonCloseTimer != null && balloonCloseTimer.Interval > TimeSpan.Zero)
            {
                balloonCloseTimer.Stop();
                balloonCloseTimer.Start();
            }
        }

        public void ResetBalloonCloseTimerToInfinite()
        {
            balloonCloseTimer?.Stop();
        }

        /// <summary>
        /// Closes at once and raises none of the routed balloon events that Hardcodet raises on the
        /// balloon when it closes.
        /// </summary>
        public void CloseBalloon()
        {
            balloonCloseTimer?.Stop();
            balloonCloseTimer = null;
            if (CustomBalloon != null)
            {
                CustomBalloon.IsOpen = false;
                if (CustomBalloon.Child != null)
                {
                    CustomBalloon.Child.ClearValue(ParentTaskbarIconProperty);
                }
                CustomBalloon.Child = null;
                CustomBalloon = null;
            }
        }

        /// <summary>
        /// Does nothing, while Hardcodet shows a standard notification balloon from the tray icon.
        /// </summary>
        public void ShowBalloonTip(string title, string message, string type, BalloonIcon symbol) { }

        /// <summary>
        /// Does nothing, as no balloon tip is ever shown by this stub.
        /// </summary>
        public void HideBalloonTip() { }

        public void Dispose()
        {
            CloseBalloon();
            IsDisposed = true;
        }
    }
}
