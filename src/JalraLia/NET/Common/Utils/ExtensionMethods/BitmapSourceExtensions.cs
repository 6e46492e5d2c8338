/*
 * Encodes a bitmap with a caller-supplied encoder and returns the encoded bytes in a new memory
 * stream.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class BitmapSourceExtensions
    {
        public static MemoryStream Encode ( this BitmapSource bitmapSource , BitmapEncoder bitmapEncoder )
        {
            BitmapFrame bitmapFrame = BitmapFrame.Create ( bitmapSource );
            // The frame is added to the passed encoder, so a fresh encoder is needed for each
            // call.
            bitmapEncoder.Frames.Add ( bitmapFrame );

            MemoryStream memoryStream = new MemoryStream ( );
            bitmapEncoder.Save ( memoryStream );

            // After Save the stream's position is at its end, so callers must rewind it before
            // reading.
            return memoryStream;
        }
    }
}
