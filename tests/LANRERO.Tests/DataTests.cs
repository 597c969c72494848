/*
 * Exercises the data layer's three record stores (out sheets, in sheets and box records) against
 * the client's database. Each test gets a fresh instance whose constructor calls Database.Reset,
 * which creates the database the way the client does and then deletes every row in the three
 * tables, so each test starts empty. Every test shares that one database, so the assembly
 * attribute below turns off parallel test runs. Without it, rows written by one test would show up
 * in another test's counts.
 */
using System.Threading;
using LANRERO.Mobile.BAL;
using LANRERO.Mobile.Entity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANRERO.Tests
{
    /// <summary>
    /// The data layer over barcodedb.sdf, created as the client creates it at start.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test rather
        /// than once for the class.
        /// </summary>
        public DataTests()
        {
            Database.Reset();
        }

        [Fact]
        public void OutSheetMergesRepeatsListsNewestFirstAndDeletesById()
        {
            using (OutSheetOpration bll = new OutSheetOpration())
            {
                bll.Add(new OutSheet { SheetID = "S1", ProductID = "P1", Qty = 5, UserCode = "U1" });
                // The pause makes the P1 row older than the rows added after it, so the
                // newest-first order checked below is predictable. The later P1 add merges into
                // this row, and the test expects that row to stay last.
                Thread.Sleep(20);
                bll.Add(new OutSheet { SheetID = "S1", ProductID = "P2", Qty = 1 });
                bll.Add(new OutSheet { SheetID = "S1", ProductID = "P1", Qty = 3 });
                bll.Add(new OutSheet { SheetID = "S2", ProductID = "P1", Qty = 1 });

                var sheet = bll.GetListSheet("S1");
                // P2 comes first because it is the newest row, and P1 is listed only once because
                // its two adds were merged.
                Assert.Equal(new[] { "P2", "P1" }, sheet.ConvertAll(r => r.ProductID));
                // Adds with the same sheet and product sum their quantities: 5 + 3 = 8.
                Assert.Equal(8, bll.GetOutSheet("S1", "P1").Qty);
                // A lookup needs both keys to match: S2 and P2 each exist, but never in the same
                // row.
                Assert.Null(bll.GetOutSheet("S2", "P2"));
                // With no sheet filter, every row is listed: S1/P1, S1/P2 and S2/P1.
                Assert.Equal(3, bll.GetListSheet().Count);

                // sheet[1] is the merged P1 row, so deleting it leaves two rows.
                bll.DeleteRow(sheet[1]);
                Assert.Null(bll.GetOutSheet("S1", "P1"));
                Assert.Equal(2, bll.GetListSheet().Count);
            }
        }

        [Fact]
        public void PackBarcodeAddsListsAndDeletes()
        {
            using (PackBarcode bll = new PackBarcode())
            {
                // Both records share box B1. The user name is set only on the first record, to
                // check that it is stored.
                bll.Add(new BoxRecord { SheetID = "S1", ProductID = "A", Barcode = "A", BoxBarcode = "B1", UserName = "U1" });
                bll.Add(new BoxRecord { SheetID = "S1", ProductID = "C", Barcode = "C", BoxBarcode = "B1" });
                var list = bll.GetListPackBarcode();
                Assert.Equal(2, list.Count);
                BoxRecord a = list.Find(r => r.Barcode == "A");
                Assert.Equal("B1", a.BoxBarcode);
                Assert.Equal("U1", a.UserName);

                // Deleting one record removes only its own row and leaves the other row in the
                // same box.
                bll.DeleteRow(a);
                Assert.Equal("C", Assert.Single(bll.GetListPackBarcode()).Barcode);
                bll.DeleteAll();
                Assert.Empty(bll.GetListPackBarcode());
            }
        }

        [Fact]
        public void InSheetMergesRepeatsAndKeepsFirstLocation()
        {
            using (InSheetOpration bll = new InSheetOpration())
            {
                bll.Add(new InSheet { ProductID = "P1", LocationID = "L1", Qty = 4 });
                // The same product merges again: the quantity sums to 4 + 6 = 10, the location
                // from the first add (L1) is kept, and L2 is dropped.
                bll.Add(new InSheet { ProductID = "P1", LocationID = "L2", Qty = 6 });
                InSheet row = bll.GetInsheet("P1");
                Assert.Equal(10, row.Qty);
                Assert.Equal("L1", row.LocationID);
                Assert.Single(bll.GetListSheet());
                bll.DeleteRow(row);
                Assert.Null(bll.GetInsheet("P1"));
            }
        }

        [Fact]
        public void SelectAndDeleteTableGoThroughTheGivenSql()
        {
            using (OutSheetOpration bll = new OutSheetOpration())
            {
                bll.Add(new OutSheet { SheetID = "S1", ProductID = "P1", Qty = 1 });
                // The type of the scalar depends on the provider, so it is converted before the
                // comparison; one row gives 1.
                Assert.Equal(1L, System.Convert.ToInt64(bll.GetSelectObject("select count(*) from OutSheet")));
                bll.DeleteTable("OutSheet");
                // DeleteTable emptied OutSheet, so the select yields no row and GetSelectObject
                // returns null.
                Assert.Null(bll.GetSelectObject("select ID from OutSheet"));
            }
        }
    }

    internal static class Database
    {
        /// <summary>
        /// Creates the database as the client's start does (once) and empties its tables.
        /// </summary>
        public static void Reset()
        {
            LANRERO.Mobile.Client.Program.CreateDataBase();
            // Each store is created in its own using block, so it is disposed before the next one
            // is created.
            using (PackBarcode bll = new PackBarcode()) bll.DeleteAll();
            using (OutSheetOpration bll = new OutSheetOpration()) bll.DeleteAll();
            using (InSheetOpration bll = new InSheetOpration()) bll.DeleteAll();
        }
    }
}
