using System;

namespace MotoSDL
{
    /// <summary>
    /// A frame from the engine, copied out of the image buffer.
    /// </summary>
    public class ImageData : EventArgs
    {
        public ImageData(byte[] image)
        {
            Image = image;
        }

        public byte[] Image { get; private set; }
    }

    public static class ImageDataFactory
    {
        public static ImageData CreateImageData(byte[] buffer, int length)
        {
            byte[] image = new byte[length];
            Array.Copy(buffer, image, length);
            return new ImageData(image);
        }
    }
}
