/*
 * Maps a tab-delimited transfer line, with origin and destination locations, for FileHelpers;
 * blank lines are skipped.
 */
using FileHelpers;

namespace LANRERO.Mobile.Entity
{
    [DelimitedRecord("	")]
    [IgnoreEmptyLines()]
    public sealed class TransferringSheet
    {
        public string SheetID;
        public string PN;
        public string LOT;
        public decimal Qty;
        public string OrigLoc;
        public string DestLoc;
        /// <summary>
        /// ActQty may be missing; it then reads as 0.
        /// </summary>
        [FieldOptional]
        [FieldNullValue(typeof(decimal), "0")]
        public decimal ActQty;
    }
}
