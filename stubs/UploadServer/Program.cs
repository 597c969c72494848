// Stand-in for the company's upload server, which is not to be had: it answers the client's SOAP
// call WSService(sendString) at the WSUrl setting, unpacks the rows with JSONHelper, appends them
// to upload_<trade code>.txt beside the program and answers with a trade-code 0000 packet.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using JSONHelper;
using LANRERO.Mobile.Entity;
using Newtonsoft.Json;

namespace UploadServer
{
    public static class Program
    {
        public static void Main()
        {
            string url = ConfigurationManager.AppSettings["WSUrl"];
            Start(url);
            Console.WriteLine("Upload server stand-in listening at " + url);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens at url and answers each request on a background thread.
        /// </summary>
        private static HttpListener Start(string url)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Thread thread = new Thread(delegate ()
            {
                while (listener.IsListening)
                {
                    try { Reply(listener.GetContext()); }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void Reply(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            using (Stream body = context.Request.InputStream)
                request.Load(body);
            XmlNodeList sendString = request.GetElementsByTagName("sendString", "http://tempuri.org/");
            string result = Answer(sendString.Count > 0 ? sendString[0].InnerText : null);
            byte[] response = Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<WSServiceResponse xmlns=\"http://tempuri.org/\"><WSServiceResult>" + SecurityElement.Escape(result)
                + "</WSServiceResult></WSServiceResponse></soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = response.Length;
            context.Response.OutputStream.Write(response, 0, response.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Unpacks one packet and keeps its rows: 1001 box records, 1002 in-sheet rows, 1003
        /// out-sheet rows.
        /// </summary>
        public static string Answer(string packString)
        {
            string tradeCode = null;
            try
            {
                ReceivePack pack = new ReceivePack(packString);
                tradeCode = pack.PackInfo.TradeCode;
                System.Collections.IList rows;
                if (tradeCode == "1001")
                    rows = pack.GetBusinessObject<List<BoxRecord>>();
                else if (tradeCode == "1002")
                    rows = pack.GetBusinessObject<List<InSheet>>();
                else if (tradeCode == "1003")
                    rows = pack.GetBusinessObject<List<OutSheet>>();
                else
                    throw new ArgumentException("未知交易码: " + tradeCode);
                if (rows == null)
                    throw new ArgumentException("无数据");
                StringBuilder lines = new StringBuilder();
                foreach (object row in rows)
                    lines.AppendLine(JsonConvert.SerializeObject(row));
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upload_" + tradeCode + ".txt"), lines.ToString());
                return new SendPack("000", true, string.Format("收到{0}条数据", rows.Count)).GetPackMsgString("0000", tradeCode);
            }
            catch (Exception ex)
            {
                return new SendPack("001", false, ex.Message).GetPackMsgString("0000", tradeCode);
            }
        }
    }
}
