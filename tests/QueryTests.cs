/*
 * Checks the order query alone: sales lines set up in the test database come back as ABPOS rows
 * with their joined fields, and the conditions decide which lines are kept.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class QueryTests
    {
        private static DataTable Query(TestDb db, DataRow conditions)
        {
            ABINFONData data = new ABINFONData(db.OracleDB, db.Proxy);
            return data.GetABPOS(conditions).Tables["ABPOS"];
        }

        [Fact]
        public void QueryGivesOpenLinesWithTheirProductionOrders()
        {
            using (TestDb db = new TestDb())
            {
                // The first line's wish date is Day(1), the second's Day(0); their REMAINDAYS come
                // back as the strings 1 and 0.
                db.Line("000123", "00000123", "上海客户", TestDb.Day(1), "20270101", "20260101", "000500", 9144);
                db.Line("000124", "00000456", "Other", TestDb.Day(0), "20270101", "20260101", "000501", 9144);

                DataTable rows = Query(db, TestDb.Conditions("", "00000000", "20000101", "29990101", TestDb.Day(0)));

                Assert.Equal(2, rows.Rows.Count);
                DataRow row = rows.Rows[0];
                // FORDERNUM is the production order 000500 given to Line, VKPAUFNUM the line's own
                // order, both written KK-LLLLLL-PPP.
                Assert.Equal("11-000500-001", row["FORDERNUM"]);
                Assert.Equal("11-000123-001", row["VKPAUFNUM"]);
                Assert.Equal("ART1-RED-V1", row["ARTICLE"]);
                Assert.Equal("上海客户", row["KDKUNDNA"]);
                Assert.Equal(90m, row["VKPMENGE1"]);
                Assert.Equal(5m, row["VKPZUGET"]);
                Assert.Equal(100m, row["ABARESQTY"]);
                // FNVKDIFF is compared as a double to six decimal places, so either a number or
                // numeric text passes.
                Assert.Equal(10, Convert.ToDouble(row["FNVKDIFF"]), 6);
                Assert.Equal("1", row["REMAINDAYS"]);
                Assert.Equal("0", rows.Rows[1]["REMAINDAYS"]);

                // Customer 00000456 keeps only the second line, while 00000000 above kept both
                // customers.
                DataTable one = Query(db, TestDb.Conditions("", "00000456", "20000101", "29990101", TestDb.Day(0)));
                Assert.Equal("11-000124-001", one.Rows.Cast<DataRow>().Single()["VKPAUFNUM"]);
            }
        }

        [Fact]
        public void LinesWithoutWishDateOrProductionKeepTheirDefaults()
        {
            using (TestDb db = new TestDb())
            {
                db.Line("000123", "00000123", "A", "0", "20270101", "20260101", "000500", 0);
                db.Line("000124", "00000123", "A", TestDb.Day(-2), "20270101", "20260101", "000501", 0);

                DataTable rows = Query(db, TestDb.Conditions("", "00000000", "20000101", "29990101", TestDb.Day(0)));

                // A wish date of 0 gives REMAINDAYS 5, one of Day(-2) gives -2, and a line with no
                // production gives FNVKDIFF as the text 0.
                Assert.Equal("5", rows.Rows[0]["REMAINDAYS"]);
                Assert.Equal("-2", rows.Rows[1]["REMAINDAYS"]);
                Assert.Equal("0", rows.Rows[0]["FNVKDIFF"]);
            }
        }

        [Fact]
        public void ConditionsBoundArticleDeliveryAndEntryDate()
        {
            using (TestDb db = new TestDb())
            {
                db.Line("000121", "00000123", "A", "0", "20270101", "20260101", "000500", 0);
                db.Line("000122", "00000123", "A", "0", "20270131", "20260101", "000501", 0);
                db.Line("000123", "00000123", "A", "0", "20270201", "20260101", "000502", 0);
                db.Line("000124", "00000123", "A", "0", "20270115", "20260102", "000503", 0);
                db.Line("000125", "00000123", "A", "0", "20270115", "20260101", "000504", 0);
                db.Exec("UPDATE ABPOS SET ABPART='XYZ' WHERE ABPAUFLFD='000504'");

                // Of the five lines, 000123 falls after the inclusive delivery bound 20270131,
                // 000124 has entry date 20260102 and 000125's article was changed to XYZ, which
                // doesn't match ART; 000121 and 000122, on both delivery bounds, stay.
                DataTable rows = Query(db, TestDb.Conditions("ART", "00000000", "20270101", "20270131", "20260101"));

                Assert.Equal(new[] { "11-000121-001", "11-000122-001" }, rows.Rows.Cast<DataRow>().Select(r => r["VKPAUFNUM"]));
            }
        }
    }
}
