using System.Runtime.CompilerServices;

// The tests reach the program's internal parts (options, declaration source, fetcher, mapper, comparer).
[assembly: InternalsVisibleTo("Tests")]
