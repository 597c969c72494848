/*
 * Sends one request to the server and parses the reply. SendPack packs the send code and payload
 * into one string, the WSService call on Cache.Instance.WS returns the reply string, and the
 * ReceivePack constructor parses it. Both overloads take these same three steps.
 */
using JSONHelper;
namespace LANRERO.Mobile.Client.Sys
{
    public class UploadHelper
    {
        public static ReceivePack UploadServer(string sendCode, string dataString)
        {            
            //组包
            SendPack sendpack = new SendPack();
            string sendString = sendpack.GetPackMsgString<string>(sendCode, dataString);

            //应答给CSharpWS
            string resultString = Cache.Instance.WS.WSService(sendString);

            //接包
            return new ReceivePack(resultString);
        }
        /// <summary>
        /// Generic overload for any payload type. The string overload takes the same path with T
        /// fixed to string.
        /// </summary>
        public static ReceivePack UploadServer<T>(string sendCode, T t)
        {
            //组包
            SendPack sendpack = new SendPack();
            string sendString = sendpack.GetPackMsgString<T>(sendCode, t);

            //应答给CSharpWS
            string resultString = Cache.Instance.WS.WSService(sendString);

            //接包
            return new ReceivePack(resultString);
        }
    }
}
