/*
 * Holds one outbound sheet line: product, quantity, scan time and user code.
 */
using System;

namespace LANRERO.Mobile.Entity
{
    public sealed class OutSheet
    {
        public int ID;
        public string SheetID;
        public string ProductID;
        public int Qty;
        public DateTime ScanDate;
        public string UserCode;
    }
}
