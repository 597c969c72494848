/*
 * Holds one plan line with ordered and actual quantities, lot and warehouse; unlike its neighbours
 * it has no FileHelpers attributes.
 */
using FileHelpers;

namespace LANRERO.Mobile.Entity
{
    public class PlanSheet
    {
        public string SheetID;
        public string ProductID;
        public decimal OrderQty;
        public string Lot;
        public decimal ActQty;
        public string warehouse;
        public string F6;
        public string OrderSheetID;
        public string RowNum;
        public string F9;
        public string LastString;
    }
}
