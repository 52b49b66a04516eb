/*
 * Report output as CSV (0) or custom (1).
 */
namespace ElleVo.DataArchive.QuickFix.Models
{
  internal enum ReportType
  {
    CSV,
    Custom
  }
}
