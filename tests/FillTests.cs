/*
 * Checks the fill end to end: a sales line is queried, merged into the screen's dataset and
 * filled, and the lengths taken from its DI, PR and VW orders are compared.
 */
using System;
using System.Data;
using ReflectionStudio.Core.Database;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class FillTests
    {
        /// <summary>Queries as btnQuery_Click does and fills the first row as the start's message handler does.</summary>
        private static DataRow QueryAndFill(TestDb db)
        {
            INTEXDataSet setUI = new INTEXDataSet();
            // Merge puts the queried rows into the INTEXDataSet's ABPOS table, which brings the
            // fill's columns: lengths as decimal with default 0, the ratio columns as strings with
            // no default.
            setUI.Merge(new ABINFONData(db.OracleDB, db.Proxy).GetABPOS(TestDb.Conditions("", "00000000", "20000101", "29990101", TestDb.Day(0))));
            DataRow row = setUI.ABPOS.Rows[0];
            // Runs the fill on the test's thread, where the start queues it on the thread pool.
            new ABINFONData(db.OracleDB, db.Proxy, setUI).BuildABPOS(row);
            return row;
        }

        [Fact]
        public void FillTracesLengthsAndRatiosThroughTheUpstreamOrders()
        {
            using (TestDb db = new TestDb())
            {
                db.Line("000123", "00000123", "A", "0", "20270101", "20260101", "000500", 9144);
                // DI 000600 and PR 000700 are reserved for 000500, VW 000800 for 000600; the
                // asserted lengths are these numbers over 100: 95000 and 80000 give 950 and 800,
                // 100000 and 105000 give SBEAMLENG 1000 and BEAMALENG 1050.
                db.Order("000600", "DI", 95000, 80000, "000500");
                db.Order("000700", "PR", 0, 0, "000500");
                db.Order("000800", "VW", 100000, 105000, "000600");
                db.Exec("INSERT INTO GAAUF VALUES ('11','000600','001',20260301),('11','000600','001',20260315),('11','000700','001',20260401)");

                DataRow row = QueryAndFill(db);

                Assert.Equal(950m, row["GREIGEPLANLENGTH"]);
                Assert.Equal(20260401m, row["WFAENDDATE"]);
                Assert.Equal(800m, row["GRALENG"]);
                Assert.Equal(1050m, row["BEAMALENG"]);
                Assert.Equal(1000m, row["SBEAMLENG"]);
                Assert.Equal("1.05", row["PLANFNVWDIFF"]);
                Assert.Equal("50", row["VWDIFFAP"]);
                Assert.Equal("1.31", row["ACTWEAVEIN"]);
                Assert.Equal("5", row["GRVWDIFF"]);
                Assert.Equal("0", row["FGWASTAGE"]);
            }
        }

        [Fact]
        public void RowWithoutUpstreamOrdersKeepsItsRatiosUnset()
        {
            using (TestDb db = new TestDb())
            {
                db.Line("000123", "00000123", "A", "0", "20270101", "20260101", "000500", 9144);

                DataRow row = QueryAndFill(db);

                Assert.Equal(0m, row["GRALENG"]);
                // GRALENG keeps its column default of 0, while the string columns, having no
                // default, stay DBNull.
                Assert.Equal(DBNull.Value, row["ACTWEAVEIN"]);
                Assert.Equal(DBNull.Value, row["GRVWDIFF"]);
            }
        }
    }
}
