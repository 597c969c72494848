// Stand-in for the scan engine's native driver behind MotoSDL.SDLScanner: two attached scanners,
// one connected at a time, a decode session that reads the barcode put in front of it with
// Present, a parameter table, blank image frames in snapshot and video mode. Events come from a
// worker thread, as the engine's do.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace MotoSDL
{
    public static class SDL_DRV
    {
        public enum SDL_STAT { SDL_STAT_SUCCESS = 0, SDL_STAT_ERROR }
        public enum SDL_MODE { SDL_MODE_DECODE, SDL_MODE_SNAPSHOT, SDL_MODE_VIDEO, SDL_MODE_MAX }
        public enum SDL_PROPERTY { SDL_PROP_SERIAL_NUM }

        public struct SDL_ImageDescriptor_s { public IntPtr pFrame; public uint udwActLength; }
        public struct SDL_IO_SetBuffer_s { public IntPtr Scanner; public IntPtr pBuf; public uint udwMaxLength; }
        public struct SDL_IO_ReadBuffer_s { public IntPtr pBuf; public uint udwLen; public uint udwStatus; }
        public struct SDL_IO_ClearEventFlags_s { public IntPtr Scanner; public uint ClearMask; }
        public struct SDL_IO_SetParameters_s { public IntPtr Scanner; public IntPtr pBuf; public uint udwLength; }
        public struct SDL_IO_GetParameters_s { public IntPtr Scanner; public IntPtr pParamList; public uint udwListCount; }
        public struct SDL_IO_GetProperty_s { public IntPtr Scanner; public SDL_PROPERTY PropertyID; }
        public struct SDL_IO_SetScanMode_s { public IntPtr Scanner; public SDL_MODE NewMode; }

        public static event EventHandler onImageReady;
        public static event EventHandler onGeneralEvent;

        private const uint DecodeEvent = 0x40, DecodeErrorEvent = 0x80;
        private const uint ScannerCount = 2;
        private static readonly object sync = new object();
        private static IntPtr connected;
        private static SDL_MODE mode;
        private static uint eventFlags, errorCode;
        private static byte[] presented;
        private static SDL_IO_SetBuffer_s decodeBuffer, imageBuffer;
        private static Dictionary<int, byte[]> parameters = DefaultTable();

        // Trigger mode (138) and snapshot preview (324), one byte each; 1000, four bytes.
        private static Dictionary<int, byte[]> DefaultTable()
        {
            return new Dictionary<int, byte[]> { { 138, new byte[] { 0 } }, { 324, new byte[] { 0 } }, { 1000, new byte[4] } };
        }

        /// <summary>
        /// Puts a barcode in front of the scanner; the next decode session reads it.
        /// </summary>
        public static void Present(string barcode)
        {
            lock (sync) presented = Encoding.ASCII.GetBytes(barcode);
        }

        public static bool GetMaxScanners(ref uint count) { count = ScannerCount; return true; }

        /// <summary>
        /// The scanners' handles are 1 and 2.
        /// </summary>
        public static bool GetScannerList(ref IntPtr[] list, ref uint count)
        {
            count = Math.Min(count, ScannerCount);
            for (int i = 0; i < count; i++)
                list[i] = new IntPtr(i + 1);
            return count > 0;
        }

        public static bool Connect(IntPtr handle)
        {
            lock (sync)
            {
                long id = handle.ToInt64();
                if (id < 1 || id > ScannerCount || connected != IntPtr.Zero) return false;
                connected = handle;
                return true;
            }
        }

        public static bool Disconnect(IntPtr handle)
        {
            lock (sync)
            {
                if (!Ready(handle)) return false;
                connected = IntPtr.Zero;
                return true;
            }
        }

        /// <summary>
        /// Unloading the driver drops its state; handlers added to the events above stay until
        /// their owner removes them.
        /// </summary>
        public static void Unload()
        {
            lock (sync)
            {
                connected = IntPtr.Zero;
                mode = SDL_MODE.SDL_MODE_DECODE;
                eventFlags = errorCode = 0;
                presented = null;
                decodeBuffer = imageBuffer = new SDL_IO_SetBuffer_s();
                parameters = DefaultTable();
            }
        }

        private static bool Ready(IntPtr handle) { return connected != IntPtr.Zero && handle == connected; }

        public static bool GetScanMode(IntPtr handle, ref SDL_MODE current)
        {
            lock (sync)
            {
                if (!Ready(handle)) return false;
                current = mode;
                return true;
            }
        }

        public static bool SetScanMode(SDL_IO_SetScanMode_s scanMode)
        {
            lock (sync)
            {
                if (!Ready(scanMode.Scanner) || scanMode.NewMode == SDL_MODE.SDL_MODE_MAX) return false;
                mode = scanMode.NewMode;
                return true;
            }
        }

        public static bool SetDecodeBuffer(SDL_IO_SetBuffer_s buffer)
        {
            lock (sync)
            {
                if (!Ready(buffer.Scanner)) return false;
                decodeBuffer = buffer;
                return true;
            }
        }

        public static bool SetImageBuffer(SDL_IO_SetBuffer_s buffer)
        {
            lock (sync)
            {
                if (!Ready(buffer.Scanner)) return false;
                imageBuffer = buffer;
                return true;
            }
        }

        /// <summary>
        /// A decode session raises a decode event (0x40) when a barcode is presented, else a
        /// decode error (0x80); a snapshot or video session delivers one frame.
        /// </summary>
        public static bool StartSession(IntPtr handle)
        {
            lock (sync)
            {
                if (!Ready(handle)) return false;
                if (mode == SDL_MODE.SDL_MODE_DECODE)
                {
                    if (decodeBuffer.pBuf == IntPtr.Zero) return false;
                    eventFlags |= presented != null ? DecodeEvent : DecodeErrorEvent;
                    Raise(onGeneralEvent);
                }
                else
                {
                    if (imageBuffer.pBuf == IntPtr.Zero) return false;
                    Raise(onImageReady);
                }
                return true;
            }
        }

        private static void Raise(EventHandler handler)
        {
            if (handler != null)
                ThreadPool.QueueUserWorkItem(delegate { handler(null, EventArgs.Empty); });
        }

        public static bool StopSession(IntPtr handle)
        {
            lock (sync) return Ready(handle);
        }

        public static bool ReadEventFlags(IntPtr handle, ref uint flags)
        {
            lock (sync)
            {
                if (!Ready(handle)) return false;
                flags = eventFlags;
                return true;
            }
        }

        public static bool ClearEventFlags(SDL_IO_ClearEventFlags_s clear)
        {
            lock (sync)
            {
                if (!Ready(clear.Scanner)) return false;
                eventFlags &= ~clear.ClearMask;
                return true;
            }
        }

        /// <summary>
        /// Writes the presented barcode into the decode buffer; fails when none was presented.
        /// </summary>
        public static bool ReadDecodeData(IntPtr handle, ref SDL_IO_ReadBuffer_s read)
        {
            lock (sync)
            {
                if (!Ready(handle) || presented == null || presented.Length > decodeBuffer.udwMaxLength) return false;
                Marshal.Copy(presented, 0, decodeBuffer.pBuf, presented.Length);
                read.pBuf = decodeBuffer.pBuf;
                read.udwLen = (uint)presented.Length;
                read.udwStatus = 0;
                presented = null;
                return true;
            }
        }

        /// <summary>
        /// A blank 8-bit 640x480 frame in the registered image buffer.
        /// </summary>
        public static bool ReadImage(IntPtr handle, ref SDL_ImageDescriptor_s image)
        {
            lock (sync)
            {
                uint length = 640 * 480;
                if (!Ready(handle) || imageBuffer.pBuf == IntPtr.Zero || imageBuffer.udwMaxLength < length) return false;
                Marshal.Copy(new byte[length], 0, imageBuffer.pBuf, (int)length);
                image.pFrame = imageBuffer.pBuf;
                image.udwActLength = length;
                return true;
            }
        }

        public static bool ReadErrorCode(IntPtr handle, ref uint code)
        {
            lock (sync)
            {
                if (!Ready(handle)) return false;
                code = errorCode;
                return true;
            }
        }

        /// <summary>
        /// Reads one parameter in the layout [id, 4 bytes little-endian][length][value bytes].
        /// </summary>
        public static bool GetParameters(SDL_IO_GetParameters_s request, IntPtr buffer, ref uint length)
        {
            lock (sync)
            {
                if (!Ready(request.Scanner) || request.udwListCount != 1) return false;
                int id = Marshal.ReadInt32(request.pParamList);
                byte[] value;
                if (!parameters.TryGetValue(id, out value) || length < 5 + value.Length) return false;
                Marshal.Copy(BitConverter.GetBytes(id), 0, buffer, 4);
                Marshal.WriteByte(buffer, 4, (byte)value.Length);
                Marshal.Copy(value, 0, buffer + 5, value.Length);
                length = (uint)(5 + value.Length);
                return true;
            }
        }

        /// <summary>
        /// Writes one parameter from the layout GetParameters reads; unknown ids are refused.
        /// </summary>
        public static bool SetParameters(SDL_IO_SetParameters_s request)
        {
            lock (sync)
            {
                if (!Ready(request.Scanner) || request.udwLength < 5) return false;
                int id = Marshal.ReadInt32(request.pBuf);
                byte[] value;
                int len = Marshal.ReadByte(request.pBuf, 4);
                if (!parameters.TryGetValue(id, out value) || len != value.Length || request.udwLength < 5 + len) return false;
                Marshal.Copy(request.pBuf + 5, value, 0, len);
                return true;
            }
        }

        public static bool SetParameterDefaults(IntPtr handle)
        {
            lock (sync)
            {
                if (!Ready(handle)) return false;
                parameters = DefaultTable();
                return true;
            }
        }

        /// <summary>
        /// The serial number is a NUL-terminated ASCII string made from the scanner's handle.
        /// </summary>
        public static bool GetProperty(SDL_IO_GetProperty_s request, IntPtr buffer, ref uint length)
        {
            lock (sync)
            {
                if (!Ready(request.Scanner) || request.PropertyID != SDL_PROPERTY.SDL_PROP_SERIAL_NUM) return false;
                byte[] serial = Encoding.ASCII.GetBytes("SDL" + request.Scanner.ToInt64().ToString("D8") + "\0");
                if (length < serial.Length) return false;
                Marshal.Copy(serial, 0, buffer, serial.Length);
                length = (uint)serial.Length;
                return true;
            }
        }
    }
}
