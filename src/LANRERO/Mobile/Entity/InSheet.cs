/*
 * Holds one inbound sheet line: product, quantity, location, scan time and user code.
 */
using System;

namespace LANRERO.Mobile.Entity
{
    public sealed class InSheet
    {
        public int ID;
        public string SheetID;
        public string ProductID;
        public int Qty;
        public string LocationID;
        public DateTime ScanDate;
        public string UserCode;
    }
}
