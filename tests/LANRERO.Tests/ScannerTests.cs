/*
 * Drives SDLScanner through claiming, decoding, snapshots, parameters and release. The constructor
 * claims the first attached scanner for each test and hooks one handler to both Decoded and
 * HaveImage. That handler stores the event and signals an AutoResetEvent, and Next waits for that
 * signal and returns the latest event. Dispose releases the claim after every test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MotoSDL;
using Xunit;

namespace LANRERO.Tests
{
    /// <summary>
    /// SDLScanner on the scan engine's stand-in.
    /// </summary>
    public class ScannerTests : IDisposable
    {
        private readonly SDLScanner scanner;
        private readonly List<EventArgs> delivered = new List<EventArgs>();
        private readonly AutoResetEvent arrived = new AutoResetEvent(false);

        public ScannerTests()
        {
            foreach (SDLScanner attached in SDLScanner.AttachedScanners)
            {
                scanner = attached;
                break;
            }
            Assert.True(scanner.Claim());
            EventHandler keep = delegate (object sender, EventArgs e) { lock (delivered) delivered.Add(e); arrived.Set(); };
            scanner.Decoded += keep;
            scanner.HaveImage += keep;
        }

        public void Dispose()
        {
            scanner.Release();
        }

        private EventArgs Next()
        {
            // An AutoResetEvent clears after each wait, so every call to Next needs a new event.
            // The five-second limit makes a missing event fail the test instead of hanging it.
            Assert.True(arrived.WaitOne(5000));
            lock (delivered) return delivered[delivered.Count - 1];
        }

        [Fact]
        public void TriggerDecodesThePresentedBarcodeOrDeliversEmptyData()
        {
            scanner.DecodeMode();
            Assert.Equal(SDL_DRV.SDL_MODE.SDL_MODE_DECODE, scanner.curMode);
            SDL_DRV.Present("6901234567892");
            scanner.Trigger = true;
            Assert.Equal("6901234567892", Assert.IsType<DecodeData>(Next()).Text);

            // Nothing new is presented this time, and the test expects the trigger to deliver
            // empty text.
            scanner.Trigger = true;
            Assert.Equal("", Assert.IsType<DecodeData>(Next()).Text);
            Assert.StartsWith("SDL", scanner.SerialNumber);
        }

        [Fact]
        public void ParametersRoundTripAndUnknownOnesAreRefused()
        {
            Assert.Equal(1, scanner.GetParamLength(138));
            Assert.True(scanner.SetParam(138, 7));
            Assert.Equal(7, scanner.GetParam(138));
            Assert.True(scanner.IsHandsFree());
            // Parameter 138 reports a one-byte length, so 0x1FF, which needs nine bits, is
            // expected to be refused. Parameter 1000 is four bytes long and holds 0x12345678.
            Assert.False(scanner.SetParam(138, 0x1FF));
            Assert.Equal(4, scanner.GetParamLength(1000));
            Assert.True(scanner.SetParam(1000, 0x12345678));
            Assert.Equal(0x12345678, scanner.GetParam(1000));

            // An unknown parameter is refused on set and reads back as -1.
            Assert.False(scanner.SetParam(9999, 1));
            Assert.Equal(-1, scanner.GetParam(9999));

            // Restoring the defaults puts parameter 138 back to 0.
            Assert.True(scanner.DefaultParameters());
            Assert.Equal(0, scanner.GetParam(138));
        }

        [Fact]
        public void EachScannerIsClaimedByItsOwnHandleAndAReleasedOneHearsNoMore()
        {
            // The fixture's claim is dropped first, so the first scanner can be claimed again
            // below through a new handle.
            scanner.Release();
            List<SDLScanner> attached = new List<SDLScanner>();
            foreach (SDLScanner found in SDLScanner.AttachedScanners)
                attached.Add(found);
            using (SDLScanner second = attached[1])
            {
                Assert.True(second.Claim());
                Assert.Equal("SDL00000002", second.SerialNumber);
            }

            using (SDLScanner again = attached[0])
            using (ManualResetEvent decoded = new ManualResetEvent(false))
            {
                Assert.True(again.Claim());
                again.Decoded += delegate (object sender, EventArgs e) { decoded.Set(); };
                again.DecodeMode();
                SDL_DRV.Present("6901234567892");
                again.Trigger = true;
                Assert.True(decoded.WaitOne(5000));
                // The decode reached only the new handle's handler. The released fixture handle
                // recorded nothing.
                lock (delivered) Assert.Empty(delivered);
            }
        }

        [Fact]
        public void SnapshotDeliversAnImage()
        {
            scanner.Snapshot();
            Assert.Equal(SDL_DRV.SDL_MODE.SDL_MODE_SNAPSHOT, scanner.curMode);
            scanner.Trigger = true;
            // A snapshot arrives as ImageData of 640 × 480 = 307,200 bytes.
            Assert.Equal(640 * 480, Assert.IsType<ImageData>(Next()).Image.Length);
        }

        [Fact]
        public void CallsAfterReleaseThrow()
        {
            scanner.Release();
            // After Release the handle is invalid, and each call below throws
            // ScannerInvalidException.
            Assert.False(scanner.IsValid);
            Assert.Throws<ScannerInvalidException>(() => scanner.GetParam(138));
            Assert.Throws<ScannerInvalidException>(() => scanner.Trigger = true);
            Assert.Throws<ScannerInvalidException>(() => scanner.DecodeMode());
        }
    }
}
