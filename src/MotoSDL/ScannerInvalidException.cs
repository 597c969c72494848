using System;

namespace MotoSDL
{
    /// <summary>
    /// The scanner is not claimed, or has been released.
    /// </summary>
    public class ScannerInvalidException : Exception
    {
        public ScannerInvalidException()
            : base("The scanner is not claimed or has been released.")
        {
        }
    }
}
