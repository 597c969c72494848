/*
 * Maps a comma-delimited scan line for FileHelpers; each new instance gets a GUID string as its
 * ID.
 */
using System;


using FileHelpers;

namespace LANRERO.Mobile.Entity
{
    [DelimitedRecord(",")]
    public class ScanRecord
    {
        /// <summary>
        /// ID starts as a new GUID string unless later set.
        /// </summary>
        public ScanRecord()
        { ID = Guid.NewGuid().ToString(); }
        public string ID;
        public string SheetID;
        public string ProductID;
        public decimal OrderQty;
        public string Lot;
        public decimal ActQty;
        /// <summary>
        /// Hidden, so FileHelpers does not map this auto-property as a column.
        /// </summary>
        [FieldHidden]
        public string Warehouse { get; set; }
        public string F6;
        public string OrderSheetID;
        public string RowNum;
        public string F9;
        public string SheetType;
        
        public string LastString;

        /// <summary>
        /// For example ProductID A1, Lot L5 and ActQty 3 give A1--L5--3.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}--{1}--{2}", ProductID, Lot, ActQty);
        }
    }
}
