using System.Drawing;
using System.Windows.Forms;

namespace SDImages
{
	/// <summary>
	/// The add-in's image lists in 16 px and 32 px. The artwork is not part of the project, so
	/// every entry is a blank (transparent) placeholder; the lists hold all indexes the code uses.
	/// </summary>
	public static class ImageLoader
	{
		// The highest index any caller asks for (the forms' icon).
		private const int _highestIndex = 133;

		public static ImageList GetImageList16 { get; } = CreateImageList(16);

		public static ImageList GetImageList32 { get; } = CreateImageList(32);

		/// <summary>
		/// The image at the index, or null if the list has no such entry.
		/// </summary>
		public static Image GetImageFromList(ImageList imageList, int index)
		{
			if (imageList == null || index < 0 || index >= imageList.Images.Count)
			{
				return null;
			}

			return imageList.Images[index];
		}

		private static ImageList CreateImageList(int size)
		{
			ImageList imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.ImageSize = new Size(size, size);
			for (int i = 0; i <= _highestIndex; i++)
			{
				// A new Bitmap is transparent (all pixels 0).
				imageList.Images.Add(new Bitmap(size, size, System.Drawing.Imaging.PixelFormat.Format32bppArgb));
			}
			return imageList;
		}
	}
}
