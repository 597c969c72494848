/*
 * Holds one box scan: the sheet, product, lot, box and item barcodes, scan time and user.
 */
using System;

namespace LANRERO.Mobile.Entity
{
    public class BoxRecord
    {
        public string SheetID { get; set; }
        public string ProductID { get; set; }
        public string Lot { get; set; }
        public string BoxBarcode { get; set; }
        public string Barcode { get; set; }
        public DateTime ScanDate { get; set; }
        public string UserName { get; set; }
    }
}
