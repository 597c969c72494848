/*
 * Maps a tab-delimited inventory line for FileHelpers, skipping blank lines.
 */
using FileHelpers;

namespace LANRERO.Mobile.Entity
{
    [DelimitedRecord("	")]
    [IgnoreEmptyLines()]
    public sealed class InventorySheet
    {
        public string SheetID;
        public string PN;
        public string LOT;
        public decimal Qty;
        public string Loc;
        /// <summary>
        /// A missing or empty ActQty column reads as 0.
        /// </summary>
        [FieldNullValue(typeof(decimal), "0")]
        [FieldOptional()]
        public decimal ActQty;
    }


}
