/*
 * Runs the upload path against a separate UploadServer.exe process. The test stores box records
 * and outbound records, uploads them with codes 1001 and 1003, and checks the server's answer, the
 * file it keeps and the local rows. Once the process is killed, another upload must fail with a
 * WebException, which shows the client really goes over the network. The second test calls
 * UploadServer.Program.Answer directly, with no process, to check its refusals.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using JSONHelper;
using LANRERO.Mobile.BAL;
using LANRERO.Mobile.Client;
using LANRERO.Mobile.Client.Sys;
using LANRERO.Mobile.Entity;
using Xunit;

namespace LANRERO.Tests
{
    /// <summary>
    /// The uploads through UploadHelper and the web-service client to the upload-server stand-in.
    /// </summary>
    public class UploadTests
    {
        [Fact]
        public void RecordsUploadAndArriveAtTheServer()
        {
            Database.Reset();
            string kept = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upload_1001.txt");
            // The kept file is deleted first so that lines from an earlier run are not counted.
            File.Delete(kept);
            Process server = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UploadServer.exe")) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading one line of output waits until the server has printed something, so the
            // uploads start only after that.
            server.StandardOutput.ReadLine();
            try
            {
                using (PackBarcode bll = new PackBarcode())
                {
                    bll.Add(new BoxRecord { SheetID = "S1", ProductID = "A1", Barcode = "A1", BoxBarcode = "B1" });
                    bll.Add(new BoxRecord { SheetID = "S1", ProductID = "A2", Barcode = "A2", BoxBarcode = "B1" });
                    ReceivePack pack = UploadHelper.UploadServer("1001", bll.GetListPackBarcode());
                    Assert.True(pack.ErrorInfo.Sucess);
                    Assert.Equal("收到2条数据", pack.ErrorInfo.Description);
                    // Uploading leaves the local box records in place.
                    Assert.Equal(2, bll.GetListPackBarcode().Count);
                }
                // After the code 1001 upload, upload_1001.txt holds one line per uploaded record.
                string[] lines = File.ReadAllLines(kept);
                Assert.Equal(2, lines.Length);
                Assert.Contains("\"Barcode\":\"A2\"", string.Join("\n", lines));

                using (OutSheetOpration bll = new OutSheetOpration())
                {
                    bll.Add(new OutSheet { SheetID = "S1", ProductID = "P1", Qty = 2 });
                    Assert.Equal("收到1条数据", UploadHelper.UploadServer("1003", bll.GetListSheet()).ErrorInfo.Description);
                }
                // A plain string instead of a list of records gets a refusal answer rather than an
                // exception.
                ReceivePack refused = UploadHelper.UploadServer("1003", "no rows");
                Assert.False(refused.ErrorInfo.Sucess);
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
            }
            // With the server gone, even an empty upload throws.
            Assert.ThrowsAny<WebException>(() => UploadHelper.UploadServer("1001", new BoxRecord[0]));
        }

        [Fact]
        public void ServerRefusesUnreadablePackets()
        {
            // A packet that is not in the SendPack format is refused.
            Assert.False(new ReceivePack(UploadServer.Program.Answer("0000")).ErrorInfo.Sucess);
            string unknown = new SendPack().GetPackMsgString("9999", new int[0]);
            ReceivePack answer = new ReceivePack(UploadServer.Program.Answer(unknown));
            Assert.False(answer.ErrorInfo.Sucess);
            // A packet with an unknown code is refused, and the answer names that code.
            Assert.Contains("9999", answer.ErrorInfo.Description);
        }
    }
}
