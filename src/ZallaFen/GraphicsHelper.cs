using System;
using System.Drawing;

namespace ZallaFen
{
	/// <summary>
	/// Image helpers.
	/// </summary>
	public static class GraphicsHelper
	{
		/// <summary>
		/// An icon showing the image.
		/// </summary>
		public static Icon GetIconFromImage(Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			using (Bitmap bitmap = new Bitmap(image))
			{
				return Icon.FromHandle(bitmap.GetHicon());
			}
		}
	}
}
