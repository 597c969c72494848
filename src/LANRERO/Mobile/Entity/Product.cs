/*
 * Holds one product's descriptive fields as settable properties, all strings except BoxQty, which
 * is decimal. It carries no checks or logic, so any value, including null, can be stored.
 */
namespace LANRERO.Mobile.Entity
{
    /// <summary>
    /// 商品
    /// </summary>
    public class Product
    {
        public string Code { get; set; }
        public string Barcode { get; set; }
        public string FactoryCode { get; set; }
        public string Name { get; set; }
        public string Spec { get; set; }
        public string Color { get; set; }
        public string VendorName { get; set; }
        public string Area { get; set; }
        public string Material { get; set; }
        public decimal BoxQty { get; set; }
        public string UnitName { get; set; }
        public string ReMark { get; set; }
    }
}
