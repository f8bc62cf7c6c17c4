using System;
using System.Collections.Generic;

namespace BravaVan.Sage50c.Forms
{
    internal sealed class DynamicReportDef
    {
        public string Query { get; set; }
        public int SageReportId { get; set; }
    }

    internal static class DynamicReportStore
    {
        /// <summary>
        /// Closes a recordset only when it is open and ignores any error, so it can run in cleanup
        /// paths with null or already closed recordsets.
        /// </summary>
        public static void Close(ADODB.Recordset rs)
        {
            if (rs == null) return;
            try
            {
                if (rs.State != (int)ADODB.ObjectStateEnum.adStateClosed)
                {
                    rs.Close();
                }
            }
            catch { }
        }

        public static void RememberSageReport(DynamicReportDef report, int sageReportId)
        {
            if (report != null) report.SageReportId = sageReportId;
        }

        /// <summary>
        /// Returns the stored query text unchanged and ignores the literals; reason is set only
        /// when the report or its query is null or blank.
        /// </summary>
        public static string Compose(DynamicReportDef report, IDictionary<string, string> literals, out string reason)
        {
            reason = null;
            if (report == null || string.IsNullOrWhiteSpace(report.Query))
            {
                reason = "Relatório vazio.";
                return null;
            }

            return report.Query;
        }
    }

    internal static class SqlEval
    {
        public static bool IsSafeSelect(string sql, out string reason)
        {
            reason = null;
            string text = (sql ?? string.Empty).Trim();
            // The text must start with SELECT and hold one statement: a ';' before the end would
            // let a further statement run after it.
            if (text.Length < 6 || !text.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase) || text.TrimEnd(';').Contains(";"))
            {
                reason = "Só SELECT é permitido.";
                return false;
            }

            return true;
        }
    }
}
