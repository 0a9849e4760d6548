using System.Runtime.CompilerServices;

// The print code (DocumentPrint) names the values it writes into the templates; the tests check them against the
// shipped templates without WPF.
[assembly: InternalsVisibleTo("Tests")]
