// Stand-in for the Excel automation library, whose host program, Excel, is not to be had here:
// the workbook work is done with ClosedXML, and the printer, a device, is a folder Printed in the
// current directory that takes a copy of each printed workbook.
using System;
using System.IO;
using ClosedXML.Excel;

namespace ExcelX.ExcelLib
{
    /// <summary>The Excel application behind an agent.</summary>
    public class ExcelApplication
    {
        public bool Visible { get; set; }
    }

    public class ExcelAgent
    {
        public ExcelApplication _app = new ExcelApplication();
        private XLWorkbook workbook;

        public bool Visible
        {
            get { return _app.Visible; }
            set { _app.Visible = value; }
        }

        /// <summary>A new workbook made from the template; the template itself stays untouched.</summary>
        public void OpenNewFile(string template)
        {
            workbook = new XLWorkbook(template);
        }

        /// <summary>Writes value into the first sheet; DBNull leaves the cell empty.</summary>
        public void WriteData(object value, int row, int column)
        {
            if (value != DBNull.Value)
            {
                workbook.Worksheet(1).Cell(row, column).SetValue(value);
            }
        }

        public void SaveFile(string path)
        {
            workbook.SaveAs(path);
        }

        public void SaveFileAs(string path)
        {
            workbook.SaveAs(path);
        }

        public void Print()
        {
            Directory.CreateDirectory("Printed");
            workbook.SaveAs(Path.Combine("Printed", "print_" + DateTime.Now.Ticks + ".xlsx"));
        }
    }

    public static class FormatReport
    {
        /// <summary>The path of a file in the program's Report folder.</summary>
        public static string GetReportName(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Report", file);
        }
    }
}
