using System.Windows.Markup;

// The XAML of Broker and Transit names the controls of this library by the schema URI (prefix l:).
[assembly: XmlnsDefinition("http://repolibrary.ru/schema/", "RepoLibrary")]
