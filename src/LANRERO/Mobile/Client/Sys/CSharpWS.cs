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
        // Read before the base class is built: under Mono that swaps in the web configuration,
        // after which the program's appSettings are no longer seen.
        private readonly string settingUrl = ConfigurationManager.AppSettings["WSUrl"];

        public CSharpWS()
        {
            this.Url = settingUrl;
        }

        [SoapDocumentMethod("http://tempuri.org/WSService", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string WSService(string sendString)
        {
            object[] results = this.Invoke("WSService", new object[] { sendString });
            return (string)results[0];
        }
    }
}
