using System;
using System.Text;

namespace MotoSDL
{
    /// <summary>
    /// One decode result: the text of the first Length bytes of the decode buffer.
    /// </summary>
    public class DecodeData : EventArgs
    {
        public DecodeData(byte[] buffer, int length)
        {
            Text = Encoding.ASCII.GetString(buffer, 0, length);
        }

        public string Text { get; private set; }
    }
}
