// Stand-in for Infragistics: which assemblies see the engine's internal members (rendering surfaces override them).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("InfragisticsWPF4.Reports.Excel.v14.2")]
[assembly: InternalsVisibleTo("InfragisticsWPF4.Reports.Pdf.v14.2")]
