/*
 * Shows a drop-down of check boxes whose checked state follows SelectedItems. Setting ItemsSource
 * puts the "All" entry before the keys. Setting SelectedItems refreshes the items, so each box's
 * Loaded handler reads its state again. A click builds a new selection, calls ExecuteParentAction
 * and then stores that selection, which refreshes the boxes once more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using dravoVik.ModelHelper;

namespace dravoVik.CustomControl
{
    /// <summary>
    /// Drop-down of check boxes, one per key of ItemsSource, led by an "All" box. A box is checked
    /// when its name is a key of SelectedItems (case ignored). A click by the user hands the
    /// clicked CheckBox (Content = the name) to ExecuteParentAction.
    /// </summary>
    public class MultiSelectComboBox : ComboBox
    {
        private Dictionary<string, object> itemsSource;
        private Dictionary<string, object> selectedItems;

        public Action<object, EventArgs> ExecuteParentAction { get; set; }

        public new Dictionary<string, object> ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                // Keys {"Chrome","Firefox"} give the items "All", "Chrome", "Firefox"; a null
                // dictionary empties the list.
                base.ItemsSource = value == null ? null : new[] { AllText }.Concat(value.Keys).ToList();
            }
        }

        public Dictionary<string, object> SelectedItems
        {
            get => selectedItems;
            set
            {
                selectedItems = value;
                // Refresh rebuilds the item containers, so CheckBox_Loaded runs again and every
                // box picks up the new selection.
                Items.Refresh();
            }
        }

        private static string AllText => Convert.ToString(Constants.Dictionary.LanguageDictionary?["All"]);

        public MultiSelectComboBox()
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding());
            // The check state is set on Loaded rather than bound, so it follows SelectedItems only
            // after a refresh.
            checkBox.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(CheckBox_Loaded));
            checkBox.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(CheckBox_Click));
            ItemTemplate = new DataTemplate { VisualTree = checkBox };
        }

        private bool IsSelected(string name)
        {
            // When no selection has been set, every box is unchecked.
            return selectedItems?.Keys.Any(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) == true;
        }

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            checkBox.IsChecked = IsSelected(Convert.ToString(checkBox.Content));
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            string name = Convert.ToString(checkBox.Content);
            // This works on a copy, so the stored selection changes only when it is assigned back
            // at the end of the handler.
            var selected = new Dictionary<string, object>(selectedItems ?? new Dictionary<string, object>(), StringComparer.OrdinalIgnoreCase);
            if (name == AllText)
            {
                selected.Clear();
                if (checkBox.IsChecked == true)
                {
                    // Checking All selects every item, the All entry included, so All shows as
                    // checked after the refresh.
                    foreach (var item in base.ItemsSource.Cast<string>())
                    {
                        selected[item] = item;
                    }
                }
            }
            else if (checkBox.IsChecked == true)
            {
                selected[name] = name;
            }
            else
            {
                selected.Remove(name);
                // Unchecking any single box also drops All; checking the remaining boxes one by
                // one does not add All back.
                selected.Remove(AllText);
            }
            // This runs before the new selection is stored, so the handler still sees the previous
            // SelectedItems.
            ExecuteParentAction?.Invoke(checkBox, e);
            SelectedItems = selected;
        }
    }
}
