/*
 * A lookless WPF control that carries a PrivacyGroup and three commands as dependency properties,
 * so that a themed template can draw the group and send user actions back through those commands.
 * The static constructor registers each property before any instance can read it. It also points
 * the default style key at this type, which makes WPF look for a style keyed by AccordionPanel.
 * The class itself holds no behaviour; the template decides when each command runs and with which
 * argument.
 */
using dravoVik.Models;
using Priroto.TrackOFF.Model;

namespace dravoVik.CustomControl
{
    using System.Windows;
    using System.Windows.Controls;

    public class AccordionPanel : Control
    {
        public static readonly DependencyProperty GroupProperty;

        public static readonly DependencyProperty SettingCommandProperty;

        public static readonly DependencyProperty HideShowContentCommandProperty;

        public static readonly DependencyProperty TooltipCommandProperty;

        public PrivacyGroup Group
        {
            get => (PrivacyGroup)GetValue(GroupProperty);
            set => SetValue(GroupProperty, value);
        }

        public RelayCommand<PrivacySetting> SettingCommand
        {
            get => (RelayCommand<PrivacySetting>)GetValue(SettingCommandProperty);
            set => SetValue(SettingCommandProperty, value);
        }

        public RelayCommand<int> HideShowContentCommand
        {
            get => (RelayCommand<int>)GetValue(HideShowContentCommandProperty);
            set => SetValue(HideShowContentCommandProperty, value);
        }

        public RelayCommand<object> TooltipCommand
        {
            get => (RelayCommand<object>)GetValue(TooltipCommandProperty);
            set => SetValue(TooltipCommandProperty, value);
        }

        /// <summary>
        /// The readonly property fields are assigned here rather than inline. A static constructor
        /// runs before the first instance is created, so GetValue and SetValue never see an
        /// unregistered field.
        /// </summary>
        static AccordionPanel()
        {
            // Group defaults to null, so the template must cope with no group being bound.
            GroupProperty = DependencyProperty.Register("Group", typeof(PrivacyGroup), typeof(AccordionPanel), new PropertyMetadata(null));
            SettingCommandProperty = DependencyProperty.Register("SettingCommand", typeof(RelayCommand<PrivacySetting>), typeof(AccordionPanel));
            HideShowContentCommandProperty = DependencyProperty.Register("HideShowContentCommand", typeof(RelayCommand<int>), typeof(AccordionPanel));
            TooltipCommandProperty = DependencyProperty.Register("TooltipCommand", typeof(RelayCommand<object>), typeof(AccordionPanel));
            // Without this override the control would take the base Control style, which gives it
            // no template, and nothing would be drawn.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AccordionPanel), new FrameworkPropertyMetadata(typeof(AccordionPanel)));
        }
    }
}
