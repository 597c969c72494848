using LANRERO.Mobile.Client.Sys;
using LANRERO.Mobile.Entity;

namespace LANRERO.Mobile.Client
{
    /// <summary>
    /// 缓存: the settings and the current function, shared by all views.
    /// </summary>
    public class Cache
    {
        private static readonly Cache instance = new Cache();

        public static Cache Instance
        {
            get { return instance; }
        }

        private Cache()
        {
            // The settings view's own starting values.
            ProductBarcodeLength = 13;
            BoxQty = 4;
            WS = new CSharpWS();
        }

        /// <summary>
        /// 当前功能
        /// </summary>
        public string FuncString { get; set; }
        public string UserID { get; set; }
        public SheetType SheetType { get; set; }
        /// <summary>
        /// 条码唯一
        /// </summary>
        public bool IsUnique { get; set; }
        /// <summary>
        /// 数量累加
        /// </summary>
        public bool QtyAdd { get; set; }
        /// <summary>
        /// 是否限定条码位数
        /// </summary>
        public bool IsCheckBarcodeLength { get; set; }
        public int ProductBarcodeLength { get; set; }
        /// <summary>
        /// 装箱数量
        /// </summary>
        public int BoxQty { get; set; }
        /// <summary>
        /// 上传服务
        /// </summary>
        public CSharpWS WS { get; set; }
    }
}
