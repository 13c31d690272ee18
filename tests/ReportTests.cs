/*
 * Writes one-row reports through ABINFONReport and looks at the files it leaves: where the
 * workbook is saved for each user level, how a second report of a day is named, and what printing
 * and previewing leave behind. Each test runs in a fresh temporary folder, which is removed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ClosedXML.Excel;
using ExcelX.ExcelLib;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>The report as GenerateReport sets it up, in a folder of its own.</summary>
    public class ReportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string previous = Directory.GetCurrentDirectory();
        /// <summary>
        /// Year, month and day are not padded, so month 3 and day 5 add 35, not 0305; li is the
        /// user name passed to the report.
        /// </summary>
        private readonly string name = "ABINFON" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + "_li";

        // The program writes its paths with backslashes, which Mono takes as part of a name: the
        // current directory is a folder inside the test's, so that all it writes stays there.
        public ReportTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "run"));
            Directory.SetCurrentDirectory(Path.Combine(folder, "run"));
        }

        public void Dispose()
        {
            // The current directory lies inside folder, so it is left before folder is deleted.
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(folder, true);
        }

        private string[] Workbooks()
        {
            // Searches folder and all its subfolders, so Printed and the report folders, both
            // under the current directory, are counted too.
            return Directory.GetFiles(folder, "*.xlsx", SearchOption.AllDirectories);
        }

        private ExcelAgent Report(string PrintType, EnumBaseType.UserAccessLevel level)
        {
            DataSet setANINFOR = new DataSet();
            // The row's columns come from ABINFON.xsd in the program's Report folder, so the test
            // needs that file deployed beside it.
            setANINFOR.ReadXmlSchema(FormatReport.GetReportName("ABINFON.xsd"));
            DataRow row = setANINFOR.Tables[0].NewRow();
            row["ARTICLE"] = "ART1-RED-V1";
            row["ABPFARBE"] = "RED";
            row["KDKUNDNA"] = "上海客户";
            row["VKPMENGE1"] = 90m;
            setANINFOR.Tables[0].Rows.Add(row);
            Dictionary<string, object> dicParamater = new Dictionary<string, object> { { "UserLevel", level }, { "UserName", "li" } };
            ExcelAgent exAgent = new ExcelAgent();
            new ABINFONReport(dicParamater) { dsSource = setANINFOR, PrintType = PrintType, exAgent = exAgent }.WriteExcelReport("EXCEL");
            return exAgent;
        }

        [Fact]
        public void ReportIsSavedWithTheRowsInItsCells()
        {
            Report("JustExcel", EnumBaseType.UserAccessLevel.Manager);

            // A Manager's report lands in Reports\Files\POPklList under the current directory; row
            // 2 holds the single data row, with 1 in its first cell and the set fields in columns
            // 2, 3, 5 and 8.
            using (XLWorkbook workbook = new XLWorkbook("Reports\\Files\\POPklList\\" + name + ".xlsx"))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                Assert.Equal(1.0, sheet.Cell(2, 1).Value);
                Assert.Equal("ART1-RED-V1", sheet.Cell(2, 2).Value);
                Assert.Equal("RED", sheet.Cell(2, 3).Value);
                Assert.Equal("上海客户", sheet.Cell(2, 5).Value);
                Assert.Equal(90.0, sheet.Cell(2, 8).Value);
                Assert.True(sheet.Cell(2, 9).IsEmpty());
            }
        }

        [Fact]
        public void LaterReportsOfTheDayAreNumberedAndDispatchersHaveTheirOwnFolder()
        {
            string own = "Reports\\Production\\ABINFON\\li";
            // The dispatcher's own folder exists before the report runs.
            Directory.CreateDirectory(own);

            Report("JustExcel", EnumBaseType.UserAccessLevel.Dispatcher);
            Report("JustExcel", EnumBaseType.UserAccessLevel.Dispatcher);

            Assert.True(File.Exists(own + "\\" + name + ".xlsx"));
            Assert.True(File.Exists(own + "\\" + name + "_2.xlsx"));
        }

        [Fact]
        public void PrintPrintsAndDeletesTheTemporaryCopy()
        {
            Report("DirectPrint", EnumBaseType.UserAccessLevel.Manager);

            // Print leaves a copy under Printed; since Workbooks also counts that copy, a single
            // workbook means the saved one was deleted.
            Assert.Single(Directory.GetFiles("Printed"));
            Assert.Single(Workbooks());
        }

        [Fact]
        public void PreviewShowsTheWorkbookAndSavesNothing()
        {
            ExcelAgent exAgent = Report("OpenExcel", EnumBaseType.UserAccessLevel.Manager);

            Assert.True(exAgent.Visible);
            Assert.Empty(Workbooks());
        }
    }
}
