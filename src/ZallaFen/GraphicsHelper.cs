using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ZallaFen
{
	/// <summary>
	/// Image helpers.
	/// </summary>
	public static class GraphicsHelper
	{
		/// <summary>
		/// An icon showing the image (scaled down to 128 px at most), with its transparency. It is
		/// built as a 32-bit .ico in memory rather than through a native icon handle, so it works
		/// under Mono too.
		/// </summary>
		public static Icon GetIconFromImage(Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			// 128 px at most: a 256 px entry is written as size 0, which Mono's Icon reads literally.
			double dScale = Math.Min(1.0, 128.0 / Math.Max(image.Width, image.Height));
			int iWidth = Math.Max(1, (int)Math.Round(image.Width * dScale));
			int iHeight = Math.Max(1, (int)Math.Round(image.Height * dScale));

			using (Bitmap bitmap = new Bitmap(iWidth, iHeight, PixelFormat.Format32bppArgb))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(Color.Transparent);
					graphics.DrawImage(image, 0, 0, iWidth, iHeight);
				}

				// Pixels as BGRA rows, top row first.
				int iStride = iWidth * 4;
				byte[] abPixels = new byte[iStride * iHeight];
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, iWidth, iHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				try
				{
					for (int y = 0; y < iHeight; y++)
					{
						Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), abPixels, y * iStride, iStride);
					}
				}
				finally
				{
					bitmap.UnlockBits(data);
				}

				// The AND mask is unused with 32-bit pixels (all 0), rows padded to 4 bytes.
				int iMaskStride = ((iWidth + 31) / 32) * 4;
				int iImageSize = 40 + abPixels.Length + iMaskStride * iHeight;

				MemoryStream stream = new MemoryStream();
				BinaryWriter writer = new BinaryWriter(stream);

				// ICONDIR: reserved, type 1 (icon), one image.
				writer.Write((short)0);
				writer.Write((short)1);
				writer.Write((short)1);

				// ICONDIRENTRY.
				writer.Write((byte)iWidth);
				writer.Write((byte)iHeight);
				writer.Write((byte)0);
				writer.Write((byte)0);
				writer.Write((short)1);
				writer.Write((short)32);
				writer.Write(iImageSize);
				writer.Write(6 + 16);

				// BITMAPINFOHEADER: the height counts the pixel rows and the mask rows.
				writer.Write(40);
				writer.Write(iWidth);
				writer.Write(iHeight * 2);
				writer.Write((short)1);
				writer.Write((short)32);
				writer.Write(0);
				writer.Write(abPixels.Length + iMaskStride * iHeight);
				writer.Write(0);
				writer.Write(0);
				writer.Write(0);
				writer.Write(0);

				// Pixel rows bottom-up, then the mask.
				for (int y = iHeight - 1; y >= 0; y--)
				{
					writer.Write(abPixels, y * iStride, iStride);
				}
				writer.Write(new byte[iMaskStride * iHeight]);
				writer.Flush();

				stream.Position = 0;
				return new Icon(stream);
			}
		}
	}
}
