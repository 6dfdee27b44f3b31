using System;
using System.Collections.Generic;
using Common.MessageDictionary;
using Common.Model;
using Common.StringFormat;
using Microsoft.Reporting.WinForms;
using ReportManager.Enum;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// One row of the report that compares what a device read with what a document holds: a
    /// document line with both quantities, or a code read that no item matched (document
    /// quantity 0).
    /// </summary>
    public class CheckDifferencesReportModel
    {
        /// <summary>
        /// A code read that no item matched.
        /// </summary>
        public CheckDifferencesReportModel(string barcode, string description, double quantity)
        {
            Barcode = barcode;
            Description = description;
            QuantityRead = quantity;
            QuantityDocument = 0;
        }

        /// <summary>
        /// A line of the document with the quantity read for it and the one the document holds.
        /// </summary>
        public CheckDifferencesReportModel(MessageDictonaryManager messageDictionary, DocumentLinesModel line, double quantityRead, double quantityDocument)
        {
            DocLineType = messageDictionary.GetNameFromEnumValue(nameof(Common.Enum.DocumentLineType), line.DocLineType.ToString());
            ItemCode = line.ItemCode;
            Description = line.Description;
            QuantityRead = quantityRead;
            QuantityDocument = quantityDocument;
        }

        public string DocLineType { get; set; }

        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        public string Description { get; set; }

        public double QuantityRead { get; set; }

        public double QuantityDocument { get; set; }

        /// <summary>
        /// What was read less what the document holds.
        /// </summary>
        public double Difference => QuantityRead - QuantityDocument;

        /// <summary>
        /// Opens the differences report: the title, the supplier, the document's code and date and
        /// the number of the import that was read.
        /// </summary>
        public static void ShowReport(string title, string supplier, string documentCode, DateTime? date, string importNumber, List<CheckDifferencesReportModel> rows)
        {
            List<ReportParameter> parameters = new List<ReportParameter>
            {
                new ReportParameter("Header", title),
                new ReportParameter("Supplier", supplier ?? ""),
                new ReportParameter("DocumentCode", documentCode ?? ""),
                new ReportParameter("Date", date?.ToString(LR_StringFormat.YearMonthDay) ?? ""),
                new ReportParameter("ImportNumber", importNumber ?? ""),
            };
            new ReportForm(ReportsLayout.CheckDifferences, Datasets.CheckDifferences, parameters, rows).Show();
        }
    }
}
