/*
 * Wraps the SDL_DRV scan engine driver. It finds scanners, claims one, switches it between decode,
 * snapshot and video modes, runs scan sessions, and reads or writes engine parameters. Callers
 * enumerate AttachedScanners and then call Claim, which connects, subscribes to the driver's
 * static image and general events, and pins two static buffers; Release undoes all of this.
 * Trigger ends any open session, then starts a decode session on the decode buffer or an image
 * session on the image buffer. The driver callbacks copy results into those buffers and raise
 * Decoded, HaveImage or HaveEvent. Most driver calls are made while holding the static dllLock.
 */
#region Using Statements

using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

#endregion

namespace MotoSDL
{
    /// <summary>
    /// Summary description for SDLScanner.
    /// </summary>
    public class SDLScanner : IDisposable
    {
        #region Members

        // Scan Engine Lock Object
        private static readonly object dllLock = new object();

        // Win32 Result
        private bool fResult = false;

        // Interop Return Lengh
        private uint lpBytesReturned = 0;

        // Debug
        public static bool writeFlag = false;

        // Indicates if the DLL Buffer and Pinned Buffer are set
        public bool fDecodeSetup = false;

        // Indicates if we are in decode session
        public bool fInSession = false;

        // Indicates if we are decoding Handsfree or Autoaim
        public int iHandsFree = 0;
        /// <summary>
        /// Byte count of the last frame copied into dllBuffer, taken from the driver's actual
        /// length. It is passed with the buffer to ImageDataFactory.
        /// </summary>
        public int imageBytes = 0;

        // Indicates the current scan mode
        public SDL_DRV.SDL_MODE curMode = SDL_DRV.SDL_MODE.SDL_MODE_MAX;

        // Events
        private EventHandler decodedHandler;
        /// <summary>
        /// Receives image data built from dllBuffer and imageBytes after each successful frame
        /// read.
        /// </summary>
        private EventHandler haveImageHandler;
        /// <summary>
        /// Receives EventArgs.Empty for an internal or fatal error, a scan mode change or motion
        /// detection. Handlers must query the state they need themselves.
        /// </summary>
        private EventHandler haveEventHandler;

        // Scanner state
        private string name;
        /// <summary>
        /// Driver handle for this scanner, as returned by GetScannerList. It is passed to every
        /// per-scanner driver call.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// True only between a successful Claim and Release. Most public operations throw
        /// ScannerInvalidException while it is false.
        /// </summary>
        private bool isAttached;
        /// <summary>
        /// Set at construction and cleared by Release. After Release, Claim returns false, so a
        /// released instance cannot be claimed again.
        /// </summary>
        private bool isValid;
        /// <summary>
        /// Trigger sets this in snapshot mode from parameter 324. While it is true, image callbacks
        /// re-arm the image buffer, and PreviewClose starts the real snapshot session.
        /// </summary>
        private bool fPreview;

        // Buffers
        public static byte[] dllBuffer;
        /// <summary>
        /// Claim allocates and pins these; Release frees the pins and drops the arrays. Being
        /// static, they are shared by every SDLScanner instance, and each successful Claim
        /// reassigns them.
        /// </summary>
        public static GCHandle pinBuf;
        /// <summary>
        /// Decoded bytes land here, up to 4096 of them. DecodeData wraps it together with the byte
        /// count of the current event.
        /// </summary>
        public static byte[] decodeBuffer;
        public static GCHandle pdecodeBuf;

        #region ScannerCollection
        /// <summary>
        /// Every enumeration queries the driver again, so a new foreach may yield different
        /// scanners or show the error messages again.
        /// </summary>
        public class ScannerCollection : IEnumerable
        {
            /// <summary>
            /// Filled by GetScannerList. The enumerator caps its length at 10 entries.
            /// </summary>
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPArray, SizeConst = 10)]
            public static IntPtr[] hScanners;

            /// <summary>
            /// This is an iterator, so nothing runs until the first MoveNext. It then reads the
            /// maximum count, caps it at 10, fetches the handle list under the lock, and yields a
            /// new SDLScanner per handle, named Scanner1, Scanner2 and so on.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                // Local Variables
                uint MaxScanners = 0;
                uint ScannerCount = 0;
                lock (SDLScanner.dllLock)
                {
                    // A failed count query is treated as zero scanners, which leads to the "No
                    // scanners found" message.
                    if (!SDL_DRV.GetMaxScanners(ref MaxScanners))
                        MaxScanners = 0;

                    if (SDLScanner.writeFlag)
                        Console.WriteLine("Claim: SDL_GetMaxScanners->MaxScanners=\t{0,2}", MaxScanners);

                    // MaxScanners saveguard
                    if (MaxScanners > 10)
                        MaxScanners = 10;
                    if (MaxScanners == 0)
                        MessageBox.Show("No scanners found", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                    else
                    {
                        hScanners = new IntPtr[MaxScanners];
                        ScannerCount = MaxScanners;
                        // ScannerCount goes in as the array capacity and comes back as the count
                        // found; the loop below yields that many scanners.
                        bool dwResult = SDL_DRV.GetScannerList(ref hScanners, ref ScannerCount);

                        if (SDLScanner.writeFlag)
                            Console.WriteLine("Claim: SDL_GetScannerList->dwResult=\t{0,2}", dwResult);
                        // hScanners[0] exists here because MaxScanners is at least 1 in this
                        // branch.
                        if (SDLScanner.writeFlag)
                            Console.WriteLine("Claim: SDL_GetScannerList->hScanners[0]=\t{0,2}", hScanners[0]);
                        if (!dwResult)
                        {
                            ScannerCount = 0;
                            MessageBox.Show("No scan engine found", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                        }
                    }
                }

                // With no scanners, or a failed list, ScannerCount is 0 and the enumeration is empty
                // after the message.
                for (int i = 0; i < ScannerCount; i++)
                    yield return new SDLScanner(hScanners[i], i + 1);
            }

        }
        #endregion

        #region Required Methods

        /// <summary>
        /// The accessors are synchronized on the instance, so adding and removing handlers are
        /// serialized. The event is raised from the general-event callback with a DecodeData.
        /// </summary>
        public event EventHandler Decoded
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { decodedHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { decodedHandler -= value; }
        }

        /// <summary>
        /// Raised from the image callback after a frame has been copied into dllBuffer.
        /// </summary>
        public event EventHandler HaveImage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { haveImageHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { haveImageHandler -= value; }
        }

        /// <summary>
        /// For the error events, the driver's error code is stored in
        /// Urovo.Barcode2DManager.Event_Error_Code before this is raised.
        /// </summary>
        public event EventHandler HaveEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { haveEventHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { haveEventHandler -= value; }
        }

        // Find available scanners
        public static ScannerCollection AttachedScanners
        {
            // Returns a new, not yet enumerated collection. The driver is queried only when the
            // collection is iterated.
            get
            {
                return new ScannerCollection();
            }
        }

        /// <summary>
        /// Returns "ScannerN", where N is the scanner's one-based position in the driver list at
        /// enumeration time.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public bool IsAttached
        {
            get { return isAttached; }
        }

        public bool IsValid
        {
            get { return isValid; }
        }

        /// <summary>
        /// Set by Trigger and cleared by PreviewClose. While it is set, each image callback re-arms
        /// the image buffer instead of ending the session.
        /// </summary>
        public bool PreviewMode
        {
            get { return fPreview; }
            set { fPreview = value; }
        }

        /// <summary>
        /// Claims a scanner for exclusive use by this application
        /// </summary>
        /// <returns></returns>
        /// 
        public bool Claim()
        {
            // Don't claim twice
            if (isAttached)
                return true;
            // can't claim scanner that has been removed
            if (!isValid)
                return false;
            // Attempt to claim the scanner
            lock (dllLock)
            {
                // If Connect fails, nothing is subscribed or allocated, isAttached stays false,
                // and Claim returns false.
                fResult = SDL_DRV.Connect(handle);

                if (fResult)
                {
                    // The driver's events are static, so the handlers of every claimed instance
                    // sit on the same events.
                    SDL_DRV.onImageReady += new EventHandler(SDL_DRV_ImageReady);
                    SDL_DRV.onGeneralEvent += new EventHandler(SDL_DRV_GeneralEvent);

                    // Seeds curMode so that Trigger and the callbacks can branch on the mode. A
                    // failure here overwrites fResult but does not stop the claim.
                    fResult = SDL_DRV.GetScanMode(handle, ref curMode);
                    if (writeFlag)
                        Console.WriteLine("Claim: SDL_GetScanMode->curMode=\t{0,2}", curMode);

                    // Allocate Image Buffer
                    dllBuffer = new byte[362062];
                    // Pinned so its address stays valid while the driver holds it through
                    // SetImageBuffer. Its length is also the maximum length passed to the driver.
                    pinBuf = GCHandle.Alloc(dllBuffer, GCHandleType.Pinned);

                    // Allocation Buffer Data
                    decodeBuffer = new byte[4096];
                    // Pinned for the same reason; StartDecodeSession hands its address to
                    // SetDecodeBuffer.
                    pdecodeBuf = GCHandle.Alloc(decodeBuffer, GCHandleType.Pinned);
                    isAttached = true;
                }
            }

            // True only when Connect succeeded, or when the scanner was already attached.
            return isAttached;
        }

        /// <summary>
        /// Implementing IDispoable, cleanup
        /// </summary>
        public void Dispose()
        {
            // The explicit path and the finalizer path both end in Release, which does nothing
            // unless the scanner is attached, so repeated calls have no effect.
            Dispose(true);
            // Release has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        /// <param name="disposing">Are we cleaning up or being GC'd</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is ignored; managed and native cleanup go through the same
            // Release call.
            Release();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~SDLScanner()
        {
            // A scanner that is never disposed is still disconnected here, on the finalizer
            // thread.
            Dispose(false);
        }

        /// <summary>
        /// Releases the scanner and free resources allocated in Claim
        /// </summary>
        public void Release()
        {
            // Does nothing unless Claim succeeded, which keeps the GCHandle frees below from
            // running on handles that were never allocated.
            if (isAttached)
            {
                lock (dllLock)
                {
                    // Removal works on a new delegate because delegate equality compares the
                    // target and the method.
                    SDL_DRV.onImageReady -= new EventHandler(SDL_DRV_ImageReady);
                    SDL_DRV.onGeneralEvent -= new EventHandler(SDL_DRV_GeneralEvent);
                    fResult = SDL_DRV.Disconnect(handle);
                    if (writeFlag)
                        Console.WriteLine("Release: SDL_Disconnect->Status=\t{0,2}", fResult);
                }
                // Clearing isValid as well means Claim returns false from now on; the instance
                // cannot be reused.
                isValid = isAttached = false;
                // Unload the DLL
                SDL_DRV.Unload();

                // Free Resources
                pinBuf.Free();
                // The pins are freed before the arrays are dropped, so the GC can reclaim them.
                dllBuffer = null;
                pdecodeBuf.Free();
                decodeBuffer = null;
            }
        }

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Private: only ScannerCollection creates instances. id is the one-based index used in the
        /// name.
        /// </summary>
        private SDLScanner(IntPtr handle, int id)
        {
            name = "Scanner" + id.ToString();
            this.handle = handle;
            isAttached = false;
            isValid = true;
            fPreview = false;
        }
        #endregion

        #region Callbacks
        // Callback methods

        private void SDL_DRV_ImageReady(object Sender, System.EventArgs e)
        {
            // Local Variables
            SDL_DRV.SDL_ImageDescriptor_s imgDescriptor = new SDL_DRV.SDL_ImageDescriptor_s();
            // Runs on the driver's image notification. ReadImage is called without taking dllLock.
            if(writeFlag) Console.WriteLine("In SDL_DRV_ImageReady.");
                // On success, udwActLength bytes are copied from the driver's frame into
                // dllBuffer, and HaveImage subscribers see that buffer and count.
                if (SDL_DRV.ReadImage(handle, ref imgDescriptor))
                {
                    imageBytes = (int)imgDescriptor.udwActLength;
                    if (writeFlag) Console.WriteLine("In Image Callback...");
                    // Copy image from unmanaged memory to managed memory
                    Marshal.Copy(imgDescriptor.pFrame, dllBuffer, 0, imageBytes);
                    // Notify the client
                    if (haveImageHandler != null)
                    {
                        // Notify the client
                        if (writeFlag) Console.WriteLine("In onScannerMsg (Image)...");
                        // Handlers run before the buffer is re-armed and cleared below, so they
                        // see this frame's bytes while they run.
                        haveImageHandler(this, ImageDataFactory.CreateImageData(dllBuffer, imageBytes));
                        if (writeFlag) Console.WriteLine("Leaving onScannerMsg (Image)...");
                    }

                    // After notifying: in video mode, or in preview, the buffer is cleared and
                    // handed back so the next frame can arrive. In snapshot mode without preview,
                    // one frame completes the session.
                    lock (SDLScanner.dllLock)
                    {
                        // Another setimage for the video mode
                        if (curMode == SDL_DRV.SDL_MODE.SDL_MODE_VIDEO || fPreview)
                        {
                            SDL_DRV.SDL_IO_SetBuffer_s setbuffer = new SDL_DRV.SDL_IO_SetBuffer_s();
                            // Zeroing first means no bytes of the previous frame are left beyond
                            // the next frame's length.
                            Array.Clear(dllBuffer, 0, dllBuffer.Length);
                            setbuffer.Scanner = handle;
                            setbuffer.pBuf = SDLScanner.pinBuf.AddrOfPinnedObject();
                            setbuffer.udwMaxLength = (uint)SDLScanner.dllBuffer.Length;
                            fResult = SDL_DRV.SetImageBuffer(setbuffer);
                            if (SDLScanner.writeFlag)
                                Console.WriteLine("onScannerMsg: SDL_SetImageBuffer->Status=\t{0,2}", fResult);
                        }
                        else if (curMode == SDL_DRV.SDL_MODE.SDL_MODE_SNAPSHOT)
                        {
                            // EndSession also closes any preview, stops the driver session and
                            // resets the decode setup flag.
                            EndSession();
                            fInSession = false;
                        }
                    }
                }
                else
                {

                    // A failed read still re-arms the buffer in video or preview mode so streaming
                    // continues. In snapshot mode the session is left as it is.
                    if (writeFlag) Console.WriteLine("Image_Callback: SDL_DRV.ReadImage failed!");
                    lock (SDLScanner.dllLock)
                    {
                        // Another setimage for the video mode
                        if (curMode == SDL_DRV.SDL_MODE.SDL_MODE_VIDEO || fPreview)
                        {
                            SDL_DRV.SDL_IO_SetBuffer_s setbuffer = new SDL_DRV.SDL_IO_SetBuffer_s();
                            Array.Clear(dllBuffer, 0, dllBuffer.Length);
                            setbuffer.Scanner = handle;
                            setbuffer.pBuf = SDLScanner.pinBuf.AddrOfPinnedObject();
                            setbuffer.udwMaxLength = (uint)SDLScanner.dllBuffer.Length;
                            fResult = SDL_DRV.SetImageBuffer(setbuffer);
                            if (SDLScanner.writeFlag)
                                Console.WriteLine("onScannerMsg: SDL_SetImageBuffer->Status=\t{0,2}", fResult);
                        }
                    }
                }
        }

        /// <summary>
        /// Reads the pending event flags, clears exactly the bits that were read, then handles each
        /// set bit in turn. Several bits can be set at once, so HaveEvent may fire more than once
        /// in one call.
        /// </summary>
        private void SDL_DRV_GeneralEvent(object Sender, System.EventArgs e)
        {
            // Local Variables
            uint mask;
            SDL_DRV.SDL_IO_ReadBuffer_s rbuff = new SDL_DRV.SDL_IO_ReadBuffer_s();
            uint mp = 0;
            if (writeFlag) Console.WriteLine("Wrapper->in WAIT_OBJECT_1");

            //Clear Flag
            SDL_DRV.SDL_IO_ClearEventFlags_s clrmask = new SDL_DRV.SDL_IO_ClearEventFlags_s();
            // Read Event Flags
            mask = 0;
            // If the read fails, mask becomes 0 and no event is dispatched.
            fResult = SDL_DRV.ReadEventFlags(handle, ref mask);
            if (fResult)
            {
                if (writeFlag) Console.WriteLine("Wrapper->Event Flags=\t{0,2}", mask);
                // Clear Event Flags
                clrmask.Scanner = handle;
                // Only the bits returned by the read are cleared.
                clrmask.ClearMask = mask;
                SDL_DRV.ClearEventFlags(clrmask);
            }
            else
            {
                if (writeFlag) Console.WriteLine("SDL_Wrapper: Error reading event flags!");
                mask = 0;
            }

            // Event Handler
            if (mask != 0)
            {
                int nbytes = 0;
                // Decode bits are acted on only in decode mode; in other modes only the snapshot
                // error and the general bits below apply.
                if (curMode == SDL_DRV.SDL_MODE.SDL_MODE_DECODE)
                {
                    // 0xC0 covers 0x40 and 0x80, which the trailing comments call decode success
                    // and decode error.
                    if ((mask & 0xC0u) != 0)
                    {
                        fResult = SDL_DRV.ReadDecodeData(handle, ref rbuff);
                        if (writeFlag) Console.WriteLine("Wrapper Thread->Decode Event=\t{0,2}", fResult);
                        // Example: if the read succeeds with udwLen 12, 12 bytes are copied and
                        // Decoded gets DecodeData with length 12.
                        if (fResult)
                        {
                            if (writeFlag) Console.WriteLine("Wrapper Thread->DecodeCallback Length=\t{0,2}", rbuff.udwLen);
                            if (writeFlag) Console.WriteLine("Wrapper Thread->DecodeCallback Status=\t{0,2}", rbuff.udwStatus);
                            nbytes = (int)rbuff.udwLen;
                            // A zero length is ignored: handlers get no DecodeData for it, and the
                            // error, mode-change and motion bits below are still handled.
                            if (nbytes <= 0)
                            {
                                if (writeFlag) Console.WriteLine("Wrapper Thread->DecodeCallback ERROR ignoring bad len or null ptr");
                            }
                            else
                            {
                                if (writeFlag) Console.WriteLine("In Decode Callback...");
                                Marshal.Copy(rbuff.pBuf, decodeBuffer, 0, nbytes);
                            }

                        }
                        else if ((mask & 0x80u) != 0)
                        {

                            // If the read failed and 0x80 is set, nbytes stays 0, and Decoded is
                            // raised with length 0 to signal the error.
                            nbytes = 0;
                            if (writeFlag) Console.WriteLine("In Decode Callback...");
                        }

                        // Decoded is raised when the read failed, with length 0, or when data
                        // arrived. A successful read with length 0 raises nothing.
                        if (decodedHandler != null && (!fResult || nbytes > 0))
                            decodedHandler(this, new DecodeData(decodeBuffer, nbytes));
                    } //Decode Success & SDL_EVENT_DECODE_ERROR
                }
                else if (curMode == SDL_DRV.SDL_MODE.SDL_MODE_SNAPSHOT)
                {
                    // In snapshot mode, the 0x80 bit ends the session.
                    if ((mask & 0x80u) != 0)
                    {
                        EndSession();
                    }//DECODE_ERROR snapshot

                }//Snapshot mode

                // 0x04 marks an internal error. The engine's error code is read and stored
                // globally, then HaveEvent is raised.
                if ((mask & 0x04u) != 0)
                {
                    if (writeFlag) Console.WriteLine("Wrapper Thread->SDL_EVENT_INTERNAL_ERROR");
                    mp = 0; SDL_DRV.ReadErrorCode(handle, ref mp);
                    Urovo.Barcode2DManager.Event_Error_Code = mp;
                    if (haveEventHandler != null)
                    {
                        haveEventHandler(this, EventArgs.Empty);
                    }
                }//SDL_EVENT_INTERNAL_ERROR

                // 0x08 marks a fatal error and is handled the same way as 0x04.
                if ((mask & 0x08u) != 0)
                {
                    if (writeFlag) Console.WriteLine("Wrapper Thread->SDL_EVENT_FATAL_ERROR}");
                    mp = 0;
                    SDL_DRV.ReadErrorCode(handle, ref mp);
                    Urovo.Barcode2DManager.Event_Error_Code = mp;
                    if (haveEventHandler != null)
                    {
                        haveEventHandler(this, EventArgs.Empty);
                    }
                }//SDL_EVENT_FATAL_ERROR

                // 0x10 marks a mode change. curMode is re-read so that later callbacks and Trigger
                // branch on the engine's real mode.
                if ((mask & 0x10u) != 0)
                {
                    if (writeFlag) Console.WriteLine("Wrapper Thread->SDL_EVENT_SCAN_MODE_CHANGED");
                    mp = 0;
                    SDL_DRV.GetScanMode(handle, ref curMode);
                    mp = (uint)curMode;
                    if (haveEventHandler != null)
                    {
                        haveEventHandler(this, EventArgs.Empty);
                    }
                }//SDL_EVENT_SCAN_MODE_CHANGED

                // 0x20 marks motion detection. StartDecodeSession(false) marks a session open only
                // if parameter 138 reads 7; it never calls StartSession.
                if ((mask & 0x20u) != 0)
                {
                    if (writeFlag) Console.WriteLine("Wrapper Thread->SDL_EVENT_MOTION_DETECTED");
                    StartDecodeSession(false);
                    if (haveEventHandler != null)
                    {
                        haveEventHandler(this, EventArgs.Empty);
                    }
                }//SDL_EVENT_MOTION_DETECTED

            } // Event handler

        }//SDL_DRV_GeneralEvent

        #endregion

        #region Native DLL Interface

        #region Attributes
        /// <summary>
        /// Reads a device property as a string
        /// </summary>
        /// <param name="propID">Property id</param>
        /// <param name="fIsStringProp">True for a text property, false for a 4 byte integer</param>
        /// <returns></returns>
        public string getProp(SDL_DRV.SDL_PROPERTY propID, bool fIsStringProp)
        {
            // The empty string is what callers get when GetProperty fails.
            string retVal = "";
            // 100 bytes for a text property, 4 for an integer property; this length is also passed
            // in as lpBytesReturned.
            byte[] pbuf = new byte[fIsStringProp ? 100 : 4];

            lock (dllLock)
            {
                SDL_DRV.SDL_IO_GetProperty_s getprop = new SDL_DRV.SDL_IO_GetProperty_s();
                GCHandle bp = GCHandle.Alloc(pbuf, System.Runtime.InteropServices.GCHandleType.Pinned);
                getprop.Scanner = handle;
                getprop.PropertyID = propID;
                lpBytesReturned = (uint)pbuf.Length;
                fResult = SDL_DRV.GetProperty(getprop, bp.AddrOfPinnedObject(), ref lpBytesReturned);
                if (fResult)
                {
                    // A text property is read as ASCII up to its first zero byte.
                    if (fIsStringProp)
                        retVal = System.Text.Encoding.ASCII.GetString(pbuf, 0, Array.IndexOf<byte>(pbuf, 0, 0));
                    else
                        retVal = BitConverter.ToInt32(pbuf, 0).ToString();
                }
                // The pin is freed before returning, inside the lock.
                bp.Free();
                return retVal;
            }
        }

        /// <summary>
        /// Gets the device serial number
        /// </summary>
        public string SerialNumber
        {
            // Queried from the device on each access; an empty string means the read failed.
            get { return getProp(SDL_DRV.SDL_PROPERTY.SDL_PROP_SERIAL_NUM, true); }
        }

        /// <summary>
        /// Sets a scan engine setup parameter
        /// </summary>
        /// <param name="paramNum">Parameter number</param>
        /// <param name="paramVal">Parameter value</param>
        /// <returns></returns>
        public bool SetParam(int paramNum, int paramVal)
        {
            // Requires a claimed, valid scanner; GetParamLength and GetParam below check the same.
            if (!isAttached || !isValid)
                throw new ScannerInvalidException();

            // Refuse to do this if we don't know the length
            int len = GetParamLength(paramNum);
            // The engine reports the length. -1 (id echo mismatch) or 0 means it is unknown, and
            // the write is refused.
            if (len <= 0)
            {
                if (writeFlag) Console.WriteLine("SetParam: GetParmLength failed\t{0,2}", len);
                return false;
            }

            bool retVal = false;
            // Nine bytes: four for the id, one for the length and up to four for the value.
            byte[] pbuf = new byte[9];

            // Copy the paramnum to the first four bytes
            pbuf[0] = (byte)paramNum;
            pbuf[1] = (byte)(paramNum >> 8);
            pbuf[2] = (byte)(paramNum >> 16);
            pbuf[3] = (byte)(paramNum >> 24);

            // copy the length of the parameter to the fifth byte (is this size of, but expressed in bytes?)
            pbuf[4] = (byte)len;

            // Fill in the value bytes, low byte first; only the first len of them are sent
            pbuf[5] = (byte)paramVal;
            pbuf[6] = (byte)(paramVal >> 8);
            pbuf[7] = (byte)(paramVal >> 16);
            pbuf[8] = (byte)(paramVal >> 24);

            lock (dllLock)
            {
                SDL_DRV.SDL_IO_SetParameters_s setparams = new SDL_DRV.SDL_IO_SetParameters_s();
                GCHandle dp = GCHandle.Alloc(pbuf, System.Runtime.InteropServices.GCHandleType.Pinned);
                setparams.Scanner = handle;
                setparams.pBuf = dp.AddrOfPinnedObject();
                // Only id, length and len value bytes are sent. Example: parameter 324 with len 1
                // and value 1 sends 6 bytes: 0x44 0x01 0x00 0x00 0x01 0x01.
                setparams.udwLength = (uint)(5 + len);
                fResult = SDL_DRV.SetParameters(setparams);
                dp.Free();
                if (writeFlag) Console.WriteLine("SetParam: SDL_SetParameters->Status=\t{0,2}", fResult);
            }

            // The write is confirmed by reading back; a value above 0xFF for a 1-byte parameter,
            // or above 0xFFFF for a 2-byte one, never matches, so the call reports false.
            if (!fResult || GetParam(paramNum) != paramVal)
            {
                retVal = false;
            }
            else
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the parameter's value, or -1 when the engine's echoed id doesn't match paramId.
        /// </summary>
        public int GetParam(int paramId)
        {
            if (!isAttached || !isValid)
                throw new ScannerInvalidException();

            // The first fourbytes is where we put the parameter we want
            int[] iPara = new int[2];
            // This is what gets returned: id, length and up to four value bytes
            byte[] iBuff = new byte[9];
            // Only the first int carries the id; the second stays 0.
            iPara[0] = paramId;

            lock (dllLock)
            {
                SDL_DRV.SDL_IO_GetParameters_s getparams = new SDL_DRV.SDL_IO_GetParameters_s();
                GCHandle pp = GCHandle.Alloc(iPara, System.Runtime.InteropServices.GCHandleType.Pinned);
                GCHandle bp = GCHandle.Alloc(iBuff, System.Runtime.InteropServices.GCHandleType.Pinned);
                getparams.Scanner = handle;
                getparams.pParamList = pp.AddrOfPinnedObject();
                // One parameter is requested per call.
                getparams.udwListCount = 1;
                lpBytesReturned = (uint)iBuff.Length;
                fResult = SDL_DRV.GetParameters(getparams, bp.AddrOfPinnedObject(), ref lpBytesReturned);
                if (writeFlag) Console.WriteLine("GetParam: SDL_GetParameters->Status=\t{0,2}", fResult);
                // The pins are freed here; iBuff is then read as an ordinary managed array.
                pp.Free(); bp.Free();
            }
            // What we got back should be the same as what we asked for; otherwise we failed
            iPara[0] = (iBuff[3] << 24) | (iBuff[2] << 16) | (iBuff[1] << 8) | iBuff[0];
            // If GetParameters failed and left iBuff zeroed, any nonzero paramId fails this check.
            if (iPara[0] != paramId)
            {
                if (writeFlag) Console.WriteLine("GetParam: mismatch: paramId={0,2} != buf[0-3]={1,2}", paramId, iPara[0]);
                return -1; // Error
            }

            // Load the value from the buffer
            int value = iBuff[5];
            if (iBuff[4] == 2)
                value = value | (iBuff[6] << 8);
            else if (iBuff[4] == 4)
                value = value | (iBuff[6] << 8) | (iBuff[7] << 16) | (iBuff[8] << 24);

            return value;

        }

        /// <summary>
        /// Resets all engine parameters to their defaults under the lock and returns the driver's
        /// result. It does not check isAttached.
        /// </summary>
        public bool DefaultParameters()
        {

            lock (dllLock)
            {
                fResult = SDL_DRV.SetParameterDefaults(handle);
                if (writeFlag) Console.WriteLine("DefaultParameters: ret=\t{0,2}", fResult);
            }

            return fResult;
        }

        // Gets the parameter length.  Some parameters can take on a 1, 2 or 4
        // byte length.  This method will find out the parameter length for us.
        public int GetParamLength(int paramId)
        {
            // Makes the same GetParameters request as GetParam but returns the length byte instead
            // of the value.
            if (!isAttached || !isValid)
                throw new ScannerInvalidException();

            int[] iPara = new int[2];
            byte[] iBuff = new byte[9];
            iPara[0] = paramId;

            lock (SDLScanner.dllLock)
            {
                SDL_DRV.SDL_IO_GetParameters_s getparams = new SDL_DRV.SDL_IO_GetParameters_s();
                GCHandle pp = GCHandle.Alloc(iPara, System.Runtime.InteropServices.GCHandleType.Pinned);
                GCHandle bp = GCHandle.Alloc(iBuff, System.Runtime.InteropServices.GCHandleType.Pinned);
                getparams.Scanner = handle;
                getparams.pParamList = pp.AddrOfPinnedObject();
                getparams.udwListCount = 1;
                lpBytesReturned = (uint)iBuff.Length;
                fResult = SDL_DRV.GetParameters(getparams, bp.AddrOfPinnedObject(), ref lpBytesReturned);
                if (SDLScanner.writeFlag) Console.WriteLine("GetParamLength: SDL_GetParameters->Status=\t{0,2}", fResult);
                pp.Free(); bp.Free();
            }

            iPara[0] = (iBuff[3] << 24) | (iBuff[2] << 16) | (iBuff[1] << 8) | iBuff[0];
            if (iPara[0] != paramId)
            {
                if (writeFlag) Console.WriteLine("GetParamlength: mismatch: paramId={0,2} != buf[0-3]={1,2}", paramId, iPara[0]);
                return -1; // Error
            }

            return iBuff[4]; // this is in bytes--but the programming guide says it's an int!
        }
        #endregion


        #region ScanModes
        /// <summary>
        /// Sets snapshot mode, waits 500 ms, reads the actual mode back into curMode, then waits
        /// again. All of this holds dllLock, so other locked calls wait about a second.
        /// </summary>
        public void Snapshot()
        {
            if (writeFlag) Console.WriteLine("Entering Snapshot Mode...");
            if (!isAttached || !isValid)
                throw new ScannerInvalidException();
            lock (SDLScanner.dllLock)
            {
                SDL_DRV.SDL_IO_SetScanMode_s scanmode = new SDL_DRV.SDL_IO_SetScanMode_s();
                scanmode.Scanner = handle;
                scanmode.NewMode = SDL_DRV.SDL_MODE.SDL_MODE_SNAPSHOT;
                fResult = SDL_DRV.SetScanMode(scanmode);
                if (writeFlag) Console.WriteLine("Snapshot: SDL_SetScanMode->Status=\t{0,2}", fResult);

                // The engine's mode is read only after this pause, so curMode reflects the result
                // of the switch.
                System.Threading.Thread.Sleep(500);
                fResult = SDL_DRV.GetScanMode(handle, ref curMode);
                if (writeFlag) Console.WriteLine("Snapshot: SDL_GetScanMode->curMode=\t{0,2}", curMode);
                System.Threading.Thread.Sleep(500);

            }
        }

        /// <summary>
        /// Same sequence as Snapshot, with video mode.
        /// </summary>
        public void VideoMode()
        {
            if (writeFlag) Console.WriteLine("Entering Video Mode...");
            if (!isAttached || !isValid)
                throw new ScannerInvalidException();
            lock (SDLScanner.dllLock)
            {
                SDL_DRV.SDL_IO_SetScanMode_s scanmode = new SDL_DRV.SDL_IO_SetScanMode_s();
                scanmode.Scanner = handle;
                scanmode.NewMode = SDL_DRV.SDL_MODE.SDL_MODE_VIDEO;
                fResult = SDL_DRV.SetScanMode(scanmode);
                if (writeFlag) Console.WriteLine("VideoMode: SDL_SetScanMode->Status=\t{0,2}", fResult);
                System.Threading.Thread.Sleep(500);
                fResult = SDL_DRV.GetScanMode(handle, ref curMode);
                if (writeFlag) Console.WriteLine("VideoMode: SDL_GetScanMode->curMode=\t{0,2}", curMode);
                System.Threading.Thread.Sleep(500);
            }

        }

        /// <summary>
        /// Same as Snapshot but without the pauses. StartDecodeSession calls this while already
        /// holding dllLock, which a Monitor lock allows.
        /// </summary>
        public void DecodeMode()
        {
            if (writeFlag) Console.WriteLine("Entering Decode Mode...");
            if (!isAttached || !isValid)
                throw new ScannerInvalidException();
            lock (SDLScanner.dllLock)
            {
                SDL_DRV.SDL_IO_SetScanMode_s scanmode = new SDL_DRV.SDL_IO_SetScanMode_s();
                scanmode.Scanner = handle;
                scanmode.NewMode = SDL_DRV.SDL_MODE.SDL_MODE_DECODE;
                fResult = SDL_DRV.SetScanMode(scanmode);
                if (writeFlag) Console.WriteLine("DecodeMode: SDL_SetScanMode->Status=\t{0,2}", fResult);

                fResult = SDL_DRV.GetScanMode(handle, ref curMode);
                if (writeFlag) Console.WriteLine("DecodeMode: SDL_GetScanMode->curMode=\t{0,2}", curMode);
            }
        }

        #endregion

        #region Scan Session
        /// <summary>
        /// Write-only. Setting it ends any open session first; true then starts a new one suited to
        /// the current mode.
        /// </summary>
        public bool Trigger
        {
            set
            {

                // Check State
                if (!isAttached || !isValid)
                    throw new ScannerInvalidException();

                // Runs before the value check, so false simply stops scanning and clears the
                // session state.
                EndSession();

                // DecodeSession?
                if (!value)
                    return;

                lock (SDLScanner.dllLock)
                {
                    // The mode is read fresh so the branch below matches the engine, not a stale
                    // curMode.
                    fResult = SDL_DRV.GetScanMode(handle, ref curMode);
                    if (writeFlag) Console.WriteLine("Trigger: SDL_GetScanMode->curMode=\t{0,2}", curMode);

                    if (curMode == SDL_DRV.SDL_MODE.SDL_MODE_DECODE)
                    {
                        // In decode mode, the decode buffer and session are handled by
                        // StartDecodeSession.
                        fInSession = StartDecodeSession(true);
                    }
                    else
                    {
                        //set buffer here
                        SDL_DRV.SDL_IO_SetBuffer_s setbuffer = new SDL_DRV.SDL_IO_SetBuffer_s();
                        // Video and snapshot modes need the image buffer handed to the driver
                        // before the session starts.
                        Array.Clear(dllBuffer, 0, dllBuffer.Length);
                        setbuffer.Scanner = handle;
                        setbuffer.pBuf = SDLScanner.pinBuf.AddrOfPinnedObject();
                        setbuffer.udwMaxLength = (uint)SDLScanner.dllBuffer.Length;
                        fResult = SDL_DRV.SetImageBuffer(setbuffer);
                        if (writeFlag) Console.WriteLine("Trigger: SDL_SetImageBuffer->Status=\t{0,2}", fResult);

                        // If the buffer could not be set, no session is started and fInSession
                        // stays false.
                        if (!fResult)
                            return;
                        if (curMode == SDL_DRV.SDL_MODE.SDL_MODE_SNAPSHOT)
                        {
                            PreviewMode = GetParam(324) == 1; // ADF #define ISP_SNAPSHOT_PREVIEW  32408 Snapshot Preview: Off (0x0), On(0x01)

                            // With preview on, no session starts here. Image callbacks keep
                            // re-arming the buffer until PreviewClose starts the snapshot session.
                            if (PreviewMode)
                                return;
                        }
                        // Reached in video mode, or in snapshot mode without preview.
                        fInSession = SDL_DRV.StartSession(handle);

                    }
                }
            }

        }
        #endregion

        #region Preview
        /// <summary>
        /// Does nothing unless preview is on. It then clears preview and starts a session so a
        /// snapshot is taken, and returns true only if that session started.
        /// </summary>
        public bool PreviewClose()
        {
            bool retval = false;
            if (PreviewMode)
            {
                //asked to quit preview, so need to get snapshot
                PreviewMode = false;
                // This call does not take dllLock itself; when reached through EndSession, the
                // lock is already held.
                fResult = SDL_DRV.StartSession(handle);
                if (writeFlag) Console.WriteLine("Trigger: SDL_StartSession->Status=\t{0,2}", fResult);
                fInSession = fResult;
                if (fInSession)
                    retval = true;
            }
            return retval;
        }
        #endregion

        #region Setup
        // Start a decode session--handles details that Trigger does not
        private bool StartDecodeSession(bool trig)
        {
            // If a session is already open, nothing is changed and true is returned.
            if (!fInSession)
            {
                if (curMode != SDL_DRV.SDL_MODE.SDL_MODE_DECODE)
                    DecodeMode();

                // The decode buffer is handed to the driver once per session. EndSession clears
                // fDecodeSetup, so the next session hands it over again.
                if (!fDecodeSetup)
                {
                    SDL_DRV.SDL_IO_SetBuffer_s setbuffer = new SDL_DRV.SDL_IO_SetBuffer_s();
                    Array.Clear(decodeBuffer, 0, decodeBuffer.Length);
                    setbuffer.Scanner = handle;
                    setbuffer.pBuf = SDLScanner.pdecodeBuf.AddrOfPinnedObject();
                    setbuffer.udwMaxLength = (uint)SDLScanner.decodeBuffer.Length;
                    fDecodeSetup = SDL_DRV.SetDecodeBuffer(setbuffer);
                }
                // If the buffer could not be set, no session starts and false is returned.
                if (fDecodeSetup)
                {
                    if (trig)
                    {
                        // A triggered scan asks the driver to start a session.
                        fInSession = SDL_DRV.StartSession(handle);
                    }
                    else // Auto Aim / Hands Free (not thread safe)
                    {
                        // Without a trigger, a session counts as open only when parameter 138
                        // reads 7, the same test as IsHandsFree. Any other value leaves fInSession
                        // false.
                        int mode = GetParam(138);
                        if (mode == 7)
                        {
                            fInSession = true;
                            iHandsFree = 1; // Indicate we never plan to calls SDL_StopSession
                        }
                    }


                }
            }
            // True when a session is open, whether started here or earlier.
            return fInSession;
        }

        // Subsequent events indicated in this session
        // should be read using the Event Handler
        public bool IsHandsFree()
        {
            // Each call queries the engine. GetParam throws if the scanner isn't claimed and
            // returns -1 on failure, which reads as false.
            return GetParam(138) == 7;
        }

        public bool IsAutoAim()
        {
            // Same query as IsHandsFree, testing for 9.
            return GetParam(138) == 9;
        }

        private void EndSession()
        {
            lock (SDLScanner.dllLock)
            {
                // In preview, PreviewClose starts a session that the next step stops at once.
                // Either way, the method ends with fInSession false.
                PreviewClose();

                if (fInSession)
                {
                    fResult = SDL_DRV.StopSession(handle);
                    if (writeFlag) Console.WriteLine("SDL_StopSession->Status=\t{0,2}", fResult);
                }

                fInSession = false;
                // Resetting these means the next decode session hands the decode buffer to the
                // driver again and is not marked hands-free.
                fDecodeSetup = false;
                iHandsFree = 0;
            }
        }
        #endregion
        #endregion

        #endregion
    }
}
