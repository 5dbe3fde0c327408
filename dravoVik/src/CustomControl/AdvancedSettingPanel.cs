/*
 * A lookless WPF control that exposes a PrivacySubgroup and two commands as dependency properties
 * for its themed template to bind to. The static constructor registers each property and keys the
 * default style to this type, so a style for AdvancedSettingPanel supplies the visuals. The class
 * holds no logic; toggling settings and tooltips is wired in the template through the commands.
 */
using Priroto.TrackOFF.Model;
using dravoVik.Models;
using System.Windows;
using System.Windows.Controls;

namespace dravoVik.CustomControl
{
    public class AdvancedSettingPanel : Control
    {
        public static readonly DependencyProperty SubgroupProperty;

        public static readonly DependencyProperty SettingCheckedProperty;

        public static readonly DependencyProperty AdvancedSettingPanelTooltipProperty;

        public PrivacySubgroup Subgroup
        {
            get => (PrivacySubgroup)GetValue(SubgroupProperty);
            set => SetValue(SubgroupProperty, value);
        }

        public RelayCommand<PrivacySetting> SettingChecked
        {
            get => (RelayCommand<PrivacySetting>)GetValue(SettingCheckedProperty);
            set => SetValue(SettingCheckedProperty, value);
        }

        public RelayCommand<object> AdvancedSettingPanelTooltip
        {
            get => (RelayCommand<object>)GetValue(AdvancedSettingPanelTooltipProperty);
            set => SetValue(AdvancedSettingPanelTooltipProperty, value);
        }

        static AdvancedSettingPanel()
        {
            // Subgroup starts as null until something binds it.
            SubgroupProperty = DependencyProperty.Register("Subgroup", typeof(PrivacySubgroup), typeof(AdvancedSettingPanel), new PropertyMetadata(null));
            SettingCheckedProperty = DependencyProperty.Register("SettingChecked", typeof(RelayCommand<PrivacySetting>), typeof(AdvancedSettingPanel));
            AdvancedSettingPanelTooltipProperty = DependencyProperty.Register("AdvancedSettingPanelTooltip", typeof(RelayCommand<object>), typeof(AdvancedSettingPanel));
            // This override is required for the control's own template to be found; otherwise the
            // base Control style applies.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvancedSettingPanel), new FrameworkPropertyMetadata(typeof(AdvancedSettingPanel)));
        }
    }
}
