/*
 * Parses a received packet string made of an 8-digit length header, three 4-character codes, a
 * 4-character trade code and a JSON body. The constructor checks the header, splits the string
 * into a PackInfo, and picks the business JSON to keep. For trade code "0000" the body is a
 * wrapper: its first property becomes ErrorInfo and its last property becomes the business data.
 * GetBusinessObject later turns that kept JSON into whatever type the caller asks for.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSONHelper
{
    /// <summary>
    /// 创建于2012/12/26
    /// 接收的数据包
    /// 格式：数据包长度+系统编号+厂家编号+设备类型编码+交易码+数据内容（JSON）
    /// 例如：000000290001M003M0015015{"test":"ok"}
    /// 包含内容：xxxxxxxx包长度
    ///          0001系统编码
    ///          M003厂家编号
    ///          M001设备类型编码
    ///          5015交易码
    ///          内容为{"test":"ok"}
    /// </summary>
    public class ReceivePack
    {
        private string _packString;
        private PackInfo _packInfo;
        private string objJsonString=string.Empty;
        //异常信息
        private ErrorInfo errorInfo=new ErrorInfo();
        //构造函数
        public ReceivePack(string packString)
        {
            //完整的接受数据包
            _packString = packString;

            // The minimum of 24 is the header plus four 4-character fields, which keeps every
            // Substring below in range; the JSON body may still be empty.
            if(string.IsNullOrEmpty(_packString) || _packString.Length<24)
            {
                // A non-numeric header passes this length check and makes int.Parse below throw
                // FormatException.
                throw new ArgumentException("参数异常:(packString)");
            }
            //包头
            string packHead = _packString.Substring(0, 8);
            //验证包头
            if (int.Parse(packHead) != _packString.Substring(8).Length)
            {
                // The header must equal the count of characters after it; in
                // 000000290001M003M0015015{"test":"ok"} that is 16 code characters plus 13 body
                // characters, giving 29.
                throw new ArgumentException("接收的数据包格式异常:");
            }
            //接受包的交易码
            string tradeCode = _packString.Substring(20, 4);
            //接受包的业务内容
            string msgInfo = _packString.Substring(24);
            //包对象
            _packInfo = new PackInfo(_packString.Substring(8, 4), _packString.Substring(12, 4), _packString.Substring(16, 4), tradeCode, msgInfo);
            //如果是返回的对象
            if(tradeCode=="0000")
            {
                //解析
                JObject anon= JObject.Parse(_packInfo.BusinessJsonString);
                //错误信息
                errorInfo = JsonConvert.DeserializeObject<ErrorInfo>(anon.First.Last.ToString());
                // The first and last properties are read by position, matching the
                // Errors-then-businessData order SendPack writes; with a single property both
                // reads hit the same one.
                objJsonString = anon.Last.Last.ToString();
            }
            else
            {
                // Any other trade code means the whole body is the business JSON.
                objJsonString = _packInfo.BusinessJsonString;
            }
        }
        #region 属性
        /// <summary>
        /// 包的BUSINESS对象
        /// </summary>
        public PackInfo PackInfo
        {
            get{return _packInfo;}
        }

        /// <summary>
        /// Unless the trade code was "0000", this stays the default instance with Sucess false and
        /// Code "000".
        /// </summary>
        public ErrorInfo ErrorInfo
        {
            get { return errorInfo; }
        }
        #endregion
        #region 方法
        /// <summary>
        /// 获取数据包症的业务对想
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetBusinessObject<T>()
        {
            return JsonConvert.DeserializeObject<T>(objJsonString);
        }
        #endregion
    }
}
