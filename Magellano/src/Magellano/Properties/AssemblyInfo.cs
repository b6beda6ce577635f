using System.Reflection;
using System.Runtime.InteropServices;

// The version resource Common.ApplicationInfo reads: the Logger and the documents folder
// (My Documents\<LegalTrademarks>\<FileDescription>) take their names from it.
[assembly: AssemblyTitle("Magellano")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("Evterix")]
[assembly: AssemblyProduct("Magellano")]
[assembly: AssemblyTrademark("ALDENEX")]
[assembly: ComVisible(false)]

// Build and Revision of the assembly version are the days since 1 January 2000 and the
// two-second units since midnight (MainForm.ShowHistory dates the change log from them).
[assembly: AssemblyVersion("1.0.*")]
[assembly: AssemblyFileVersion("1.0.0.0")]
