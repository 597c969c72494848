using System.Configuration;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace LANRERO.Mobile.Client.Sys
{
    /// <summary>
    /// 上传服务 CSharpWS: the SOAP client of the upload web service, at the WSUrl setting.
    /// </summary>
    [WebServiceBinding(Name = "CSharpWSSoap", Namespace = "http://tempuri.org/")]
    public class CSharpWS : SoapHttpClientProtocol
    {
        public CSharpWS()
        {
            this.Url = ConfigurationManager.AppSettings["WSUrl"];
        }

        [SoapDocumentMethod("http://tempuri.org/WSService", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string WSService(string sendString)
        {
            object[] results = this.Invoke("WSService", new object[] { sendString });
            return (string)results[0];
        }
    }
}
