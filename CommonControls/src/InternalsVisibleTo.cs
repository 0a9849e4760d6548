// The Broker program reaches the named parts of these controls (x:Name fields are internal),
// e.g. eAddress.groupBox1 and eAddress.eIndex from the transit box editors.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Broker")]
