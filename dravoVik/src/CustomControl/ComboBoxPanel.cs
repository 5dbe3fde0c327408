/*
 * A lookless control that shows a title and a list of strings in a templated ComboBox and passes
 * the user's selection to a command. The static constructor registers the four dependency
 * properties and keys the default style to this type. OnApplyTemplate finds the ComboBox named
 * PART_ComboBox in that template and attaches a SelectionChanged handler. The handler filters out
 * changes that do not come from user interaction. SelectedItem is only a bindable value; this
 * class never writes it.
 */
using dravoVik.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace dravoVik.CustomControl
{
    public class ComboBoxPanel : Control
    {
        public static readonly DependencyProperty TitleTextProperty;

        public static readonly DependencyProperty ComboBoxItemsProperty;

        public static readonly DependencyProperty SelectedItemProperty;

        public static readonly DependencyProperty ComboBoxCommandProperty;

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public List<string> ComboBoxItems
        {
            get => (List<string>)GetValue(ComboBoxItemsProperty);
            set => SetValue(ComboBoxItemsProperty, value);
        }

        public string SelectedItem
        {
            get => (string)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public RelayCommand<string> ComboBoxCommand
        {
            get => (RelayCommand<string>)GetValue(ComboBoxCommandProperty);
            set => SetValue(ComboBoxCommandProperty, value);
        }

        static ComboBoxPanel()
        {
            TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(ComboBoxPanel));
            // A List<string> raises no change notifications, so the shown items follow only when a
            // new list is assigned, not when the existing list is edited.
            ComboBoxItemsProperty = DependencyProperty.Register("ComboBoxItems", typeof(List<string>), typeof(ComboBoxPanel));
            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(string), typeof(ComboBoxPanel));
            ComboBoxCommandProperty = DependencyProperty.Register("ComboBoxCommand", typeof(RelayCommand<string>), typeof(ComboBoxPanel));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxPanel), new FrameworkPropertyMetadata(typeof(ComboBoxPanel)));
        }

        /// <summary>
        /// The user's choice in the template's PART_ComboBox is handed to ComboBoxCommand; a
        /// selection set through the binding is not.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template lacks PART_ComboBox, or that part is not a ComboBox, no handler is
            // attached and ComboBoxCommand never fires.
            if (GetTemplateChild("PART_ComboBox") is ComboBox comboBox)
            {
                comboBox.SelectionChanged += (s, e) =>
                {
                    // An open drop-down or keyboard focus inside the box is taken as the sign of a
                    // user choice. A change pushed through binding while the box is closed and
                    // unfocused fails both tests and is ignored.
                    if (comboBox.IsDropDownOpen || comboBox.IsKeyboardFocusWithin)
                    {
                        // The as-cast yields null when the selection is cleared or is not a
                        // string, so the command can receive null. The null-conditional skips the
                        // call when no command is bound.
                        ComboBoxCommand?.Execute(comboBox.SelectedItem as string);
                    }
                };
            }
        }
    }
}
