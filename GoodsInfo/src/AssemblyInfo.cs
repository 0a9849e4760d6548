using System.Runtime.CompilerServices;

// The report is composed apart from its queries so the tests can check it without SQL Server.
[assembly: InternalsVisibleTo("Tests")]
