/*
 * Maps a comma-delimited sheet line for FileHelpers, skipping blank lines; columns bind in field
 * declaration order.
 */
using FileHelpers;

namespace LANRERO.Mobile.Entity
{
    [IgnoreEmptyLines()]
    [DelimitedRecord(",")]
    public sealed class Record
    {
        public string SheetID;
        public string PN;
        public decimal Qty;
        public string Lot;
        public decimal ActQty;
        public string Location;
        public string LastString;
    }
}
