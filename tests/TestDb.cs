using System;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Text;
using IntexReptServBLClient;
using Microsoft.Data.Sqlite;

namespace WPFExcelReport.Tests
{
    /// <summary>A database of the report server's stand-in that a test fills.</summary>
    public class TestDb : IDisposable
    {
        public readonly string File = Path.GetTempFileName();
        public readonly _IntexRptServClient Proxy;
        public readonly OracleConnection OracleDB = new OracleConnection();

        public TestDb()
        {
            Proxy = new _IntexRptServClient(File);
        }

        public static string Day(int offset)
        {
            return DateTime.Today.AddDays(offset).ToString("yyyyMMdd");
        }

        /// <summary>Runs sql with its arguments as @p0, @p1 and so on.</summary>
        public void Exec(string sql, params object[] args)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + File))
            using (SqliteCommand command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, args[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Order ABPAUFLFD (kind ABPAUFART, planned and produced length in hundredths), reserved for
        /// the order or sales line 11-forLFD-001.
        /// </summary>
        public void Order(string lfd, string kind, int planned, int produced, string forLfd)
        {
            Exec("INSERT INTO ABPOS VALUES ('11',@p0,'001',@p1,'ART1','V1','RED','',0,@p2,0,@p3,0,0,0,' ')", lfd, kind, planned, produced);
            Exec("INSERT INTO ABAUFM VALUES ('11',@p0,'001','11',@p1,'001',10,9144)", lfd, forLfd);
        }

        /// <summary>
        /// Sales line 11-lfd-001 of customer, whose name is stored as GB2312 bytes read as Latin-1,
        /// with its production order 11-production-001.
        /// </summary>
        public void Line(string lfd, string customer, string name, string wish, string delivery, string entered, string production, int produced)
        {
            Exec("INSERT INTO VKPOS VALUES ('00','11',@p0,'001','ABC','00','N',@p1,@p2,0,@p3,'M',9000,@p4,0,500,'A','B','C')", lfd, customer, entered, wish, delivery);
            Exec("INSERT INTO KDSTAMM VALUES (@p0,@p1)", customer, Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(name)));
            Order(production, "FE", 100000, produced, lfd);
        }

        /// <summary>The screen's conditions, as btnQuery_Click fills them.</summary>
        public static DataRow Conditions(string article, string customer, string start, string end, string entered)
        {
            DataTable tableUI = new DataTable("UIData");
            foreach (string name in new[] { "ARTICLE", "CUSTOMER", "WBSRTDATE", "WBENTDATE", "VKDATE" })
            {
                tableUI.Columns.Add(name, typeof(string));
            }
            DataRow dwUI = tableUI.NewRow();
            dwUI.ItemArray = new object[] { article, customer, start, end, entered };
            return dwUI;
        }

        public void Dispose()
        {
            System.IO.File.Delete(File);
        }
    }
}
