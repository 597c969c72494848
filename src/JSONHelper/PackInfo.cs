using System.Text;

namespace JSONHelper
{
    //包信息说明类
    /// <summary>
    /// 创建于2012/12/26
    /// 发送或者接收的数据包
    /// 格式：数据包长度+系统编号+厂家编号+设备类型编码+交易码+数据内容（JSON）
    /// 例如：000000290001M003M0015015{"test":"ok"}
    /// 包含内容：xxxxxxxx包长度
    ///          0001系统编码
    ///          M003厂家编号
    ///          M001设备类型编码
    ///          5015交易码
    ///          内容为{"test":"ok"}
    /// </summary>
    public class PackInfo
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tradeCode">交易码：4位数字的字符串</param>
        /// <param name="businessJsonString">数据的信息</param>
        public PackInfo(string tradeCode, string businessJsonString)
            : this("0001", "M003", "M001", tradeCode, businessJsonString)
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sysCode"></param>
        /// <param name="factoryCode"></param>
        /// <param name="deviceTypeCode"></param>
        /// <param name="tradeCode"></param>
        /// <param name="businessJsonString"></param>
        public PackInfo(string sysCode, string factoryCode, string deviceTypeCode, string tradeCode, string businessJsonString)
        {
            // Each code is appended unpadded, so codes must be exactly four characters to keep the
            // offsets ReceivePack reads.
            SysCode = sysCode;
            FactoryCode = factoryCode;
            DeviceTypeCode = deviceTypeCode;
            TradeCode = tradeCode;
            BusinessJsonString = businessJsonString;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 包的大小
        /// </summary>
        public string PackInfoLength
        {
            get
            {
                // Builds the whole packet just to read its first eight characters.
                return this.ToString().Substring(0, 8);
            }
        }

        /// <summary>
        /// 系统编号
        /// </summary>
        public string SysCode
        {
            get;
            set;
        }
        /// <summary>
        /// 厂家编号
        /// </summary>
        public string FactoryCode
        {
            get;
            set;
        }
        /// <summary>
        /// 设备类型编码
        /// </summary>
        public string DeviceTypeCode
        {
            get;
            set;
        }
        /// <summary>
        /// 交易码
        /// </summary>
        public string TradeCode
        {
            get;
            set;
        }
        /// <summary>
        /// 数据内容
        /// </summary>
        public string BusinessJsonString
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// 获取包信息字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(SysCode);
            sb.Append(FactoryCode);
            sb.Append(DeviceTypeCode);
            sb.Append(TradeCode);
            sb.Append(BusinessJsonString);

            // The length counts codes plus body but not the eight header characters: 16 code
            // characters plus {"test":"ok"} (13) gives 00000029. Lengths above eight digits are
            // not truncated and would lengthen the header.
            return sb.Insert(0, sb.Length.ToString().PadLeft(8, '0')).ToString();
        }

        
    }
}
