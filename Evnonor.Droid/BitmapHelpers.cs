using Java.IO;
using System.IO;
using Android.Content;
using Android.Graphics;
using Java.Nio;
using File = Java.IO.File;
namespace Evnonor.Droid
{
    public static class BitmapHelpers
    {
        /// <summary>
        /// Loads a bitmap from a file and scales it to the target width and height.
        /// </summary>
        /// <returns>The and resize bitmap.</returns>
        /// <param name="fileName">File name.</param>
        /// <param name="width">Target width.</param>
        /// <param name="height">Target height.</param>
        public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
        {
            // First we get the the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(fileName, options);

            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;

            // Now we need to calculate by how much we should scale the image
            int inSampleSize = 1;

            if (outHeight > height || outWidth > width)
            {
                inSampleSize = outWidth > outHeight
                    ? outHeight / height
                    : outWidth / width;
            }

            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);


            return resizedBitmap;
        }
    }
}
