/*
 * Builds packets with SendPack from a trade code and a business object, then parses them back with
 * ReceivePack into header, error info and JSON body. It also checks that ReceivePack refuses input
 * it cannot parse.
 */
using System;
using System.Collections.Generic;
using JSONHelper;
using Xunit;

namespace LANRERO.Tests
{
    public class PackTests
    {
        [Fact]
        public void BusinessPacketRoundTrips()
        {
            string packet = new SendPack().GetPackMsgString("5015", new Dictionary<string, string> { { "test", "ok" } });
            // The leading eight digits give the length of the rest: 12 header characters, 4 for
            // the trade code and 13 for the JSON make 29.
            Assert.Equal("000000290001M003M0015015{\"test\":\"ok\"}", packet);

            ReceivePack pack = new ReceivePack(packet);
            Assert.Equal("5015", pack.PackInfo.TradeCode);
            Assert.Equal("ok", pack.GetBusinessObject<Dictionary<string, string>>()["test"]);
            // A SendPack built without arguments carries Sucess false and code 000.
            Assert.False(pack.ErrorInfo.Sucess);
            Assert.Equal("000", pack.ErrorInfo.Code);
        }

        [Fact]
        public void ErrorPacketCarriesErrorInfoAndBusinessData()
        {
            string packet = new SendPack("E01", true, "收到2条数据").GetPackMsgString("0000", new[] { 1, 2 });
            ReceivePack pack = new ReceivePack(packet);
            Assert.True(pack.ErrorInfo.Sucess);
            Assert.Equal("E01", pack.ErrorInfo.Code);
            Assert.Equal("收到2条数据", pack.ErrorInfo.Description);
            Assert.Equal(new[] { 1, 2 }, pack.GetBusinessObject<int[]>());
        }

        [Fact]
        public void ShortOrMislabelledPacketsAreRefused()
        {
            // The first packet declares 1 character but 12 follow. The last declares 30, but only
            // 29 follow.
            Assert.Throws<ArgumentException>(() => new ReceivePack("000000010001M003M001"));
            Assert.Throws<ArgumentException>(() => new ReceivePack(null));
            Assert.Throws<ArgumentException>(() => new ReceivePack("000000300001M003M0015015{\"test\":\"ok\"}"));
        }
    }
}
