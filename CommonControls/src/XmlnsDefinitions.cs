using System.Windows.Markup;

// The schema URI some forms use for the CommonControl namespace.
[assembly: XmlnsDefinition("http://commonControls.ru/schema/", "CommonControl")]

// The WPF Toolkit Extended URI, under which forms name the RichTextBox this library holds.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation/toolkit/extended", "Microsoft.Windows.Controls")]
