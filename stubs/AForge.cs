// Stand-in for AForge's GaussianSharpen (AForge.Imaging.Filters), which no registry serves: a
// sharpening convolution of its own, "2 x original - Gaussian blur" with a 3x3 Gaussian kernel.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// AForge's parameterless GaussianSharpen uses a 5x5 kernel with sigma 1.4, not this fixed 3x3
    /// one.
    /// </summary>
    public class GaussianSharpen
    {
        // 2 * identity - [1 2 1; 2 4 2; 1 2 1] / 16, scaled by 16.
        private static readonly int[,] Kernel = { { -1, -2, -1 }, { -2, 28, -2 }, { -1, -2, -1 } };

        /// <summary>Sharpens a 24 or 32 bpp image in place; alpha is left as it is.</summary>
        public void ApplyInPlace(Bitmap image)
        {
            // Only 24 and 32 bpp pass here; AForge also accepts 8 bpp grayscale, 48 and 64 bpp,
            // and throws UnsupportedImageFormatException instead.
            int pixelSize = Image.GetPixelFormatSize(image.PixelFormat) / 8;
            if (pixelSize != 3 && pixelSize != 4)
                throw new ArgumentException("Desteklenmeyen piksel biçimi: " + image.PixelFormat);

            int width = image.Width, height = image.Height;
            BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, image.PixelFormat);
            try
            {
                int stride = data.Stride;
                byte[] source = new byte[stride * height];
                Marshal.Copy(data.Scan0, source, 0, source.Length);
                byte[] target = (byte[])source.Clone();

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            int sum = 0;
                            for (int dy = -1; dy <= 1; dy++)
                            {
                                int row = Math.Min(height - 1, Math.Max(0, y + dy)) * stride;
                                for (int dx = -1; dx <= 1; dx++)
                                {
                                    int column = Math.Min(width - 1, Math.Max(0, x + dx));
                                    sum += Kernel[dy + 1, dx + 1] * source[row + column * pixelSize + c];
                                }
                            }
                            target[y * stride + x * pixelSize + c] = (byte)Math.Min(255, Math.Max(0, (sum + 8) / 16));
                        }
                    }
                }
                Marshal.Copy(target, 0, data.Scan0, target.Length);
            }
            finally
            {
                image.UnlockBits(data);
            }
        }
    }
}
