/*
 * Builds outgoing packet strings from any serializable object. With trade code "0000" the object
 * is wrapped together with the ErrorInfo set by the constructor, in the order Errors then
 * businessData, which ReceivePack unpacks by position. PackInfo then prefixes the default system,
 * factory and device codes and the length header.
 */
using Newtonsoft.Json;

namespace JSONHelper
{
    /// <summary>
    /// 创建于2012/12/26
    /// 发送的数据包
    /// 格式：数据包长度+系统编号+厂家编号+设备类型编码+交易码+数据内容（JSON）
    /// 例如：000000290001M003M0015015{"test":"ok"}
    /// 包含内容：xxxxxxxx包长度
    ///          0001系统编码
    ///          M003厂家编号
    ///          M001设备类型编码
    ///          5015交易码
    ///          内容为{"test":"ok"}
    /// </summary>
    public class SendPack
    {
        private PackInfo _packInfo;
        /// <summary>
        /// Used only for the "0000" wrapper; the parameterless constructor leaves its defaults in
        /// place.
        /// </summary>
        private ErrorInfo _errorInfo = new ErrorInfo();
        #region 构造函数
        public SendPack()
        { 
        }

        public SendPack(string errorCode,bool isSuccess,string descript)
        {
            _errorInfo.Code = errorCode;
            _errorInfo.Sucess = isSuccess;
            _errorInfo.Description = descript;
        }
        #endregion
        #region 方法
        /// <summary>
        /// 获取包内信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tradeCode"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public string GetPackMsgString<T>(string tradeCode,T t)
        {
            const string ErrorTradeCode = "0000";

            //序列化传输对象成JSON格式对象
            var jsonMsg = JsonConvert.SerializeObject(t);

            // Property order in the wrapper matters, since ReceivePack reads the first property as
            // errors and the last as data.
            if(tradeCode==ErrorTradeCode)
            {
                //错误信息的父对象      
                var errorInfoObj = new {Errors=_errorInfo,businessData=t};

                //序列化传输对象成JSON格式对象
                var errorInfojsonMsg = JsonConvert.SerializeObject(errorInfoObj);

                // The two-argument PackInfo constructor fills in "0001", "M003" and "M001" as the
                // fixed codes.
                _packInfo = new PackInfo(tradeCode, errorInfojsonMsg);
            }
            else
            {
                _packInfo = new PackInfo(tradeCode, jsonMsg);
            }


            //获取发送字符串
            return _packInfo.ToString();
        }
        #endregion
    }
}
