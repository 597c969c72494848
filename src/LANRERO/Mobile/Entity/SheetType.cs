/*
 * Names the four sheet kinds: box, inbound, outbound and inventory.
 */
namespace LANRERO.Mobile.Entity
{
    public enum SheetType { BoxSheet, InSheet, OutSheet,Inventory }
}
