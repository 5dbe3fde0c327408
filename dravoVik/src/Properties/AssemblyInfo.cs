using System.Windows;

// The templates of the custom controls (AccordionPanel, AdvancedSettingPanel, ComboBoxPanel) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// The tests call internal helpers such as velrarenHelper.EnsureRegEntries.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("dravoVik.Tests")]
