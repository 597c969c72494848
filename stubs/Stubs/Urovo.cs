// Stand-in for the handheld vendor's Urovo.Barcode2DManager: only the error register that the
// scan wrapper sets on the engine's error events.
namespace Urovo
{
    public static class Barcode2DManager
    {
        public static uint Event_Error_Code;
    }
}
