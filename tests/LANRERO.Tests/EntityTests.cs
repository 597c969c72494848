/*
 * Checks how FileHelpers maps text lines onto the entities. Sheets are tab-separated and may leave
 * off trailing quantities. Records are comma-separated and read field by field in declaration
 * order.
 */
using FileHelpers;
using LANRERO.Mobile.Entity;
using Xunit;

namespace LANRERO.Tests
{
    public class EntityTests
    {
        [Fact]
        public void SheetsReadTabLinesWithOptionalActQtyAndSkipBlankLines()
        {
            // The blank middle line is skipped. The second line has only five fields, so ActQty
            // falls back to 0 while Loc still takes A02.
            var inventory = new FileHelperEngine<InventorySheet>().ReadString("S1\tP1\tL1\t5\tA01\t3\n\nS1\tP2\tL2\t7\tA02\n");
            Assert.Equal(2, inventory.Length);
            Assert.Equal(3m, inventory[0].ActQty);
            Assert.Equal("A02", inventory[1].Loc);
            Assert.Equal(0m, inventory[1].ActQty);

            var transfer = new FileHelperEngine<TransferringSheet>().ReadString("\nT1\tP1\tL1\t2\tA01\tB01\n");
            Assert.Equal("B01", Assert.Single(transfer).DestLoc);
            Assert.Equal(0m, transfer[0].ActQty);
        }

        [Fact]
        public void CommaRecordsReadInFieldOrder()
        {
            // Trailing blank lines produce no record, and the seventh field lands in LastString.
            var records = new FileHelperEngine<LANRERO.Mobile.Entity.Record>().ReadString("S1,P1,5,L1,3,A01,end\n\n");
            Assert.Equal("end", Assert.Single(records).LastString);
            Assert.Equal(3m, records[0].ActQty);

            var scans = new FileHelperEngine<ScanRecord>().ReadString("id1,S1,P1,5,L1,3,F6,O1,1,F9,Out,end");
            Assert.Equal("id1", scans[0].ID);
            // ToString joins the third, fifth and sixth fields with double dashes.
            Assert.Equal("P1--L1--3", scans[0].ToString());
        }
    }
}
