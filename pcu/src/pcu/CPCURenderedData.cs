using System.Drawing;
using System.Drawing.Imaging;

namespace pcu
{
	// A rendered picture: size, row length in bytes, bits per pixel and the pixels; Left and Top:
	// where it lies in the whole preview it was cropped from.
	internal unsafe struct CPCURenderedData
	{
		public int Width;
		public int Height;
		public int Stride;
		public int BitsPerPixel;
		public byte* Bits;
		public int Left;
		public int Top;
	}
}

internal partial class Module1
{
	internal static unsafe void DestructRenderedData(pcu.CPCURenderedData* self)
	{
		delete(self->Bits);
		self->Bits = null;
	}

	/// <summary>
	/// width x height pixels of 48 bits: red, green and blue of 16 bits each.
	/// </summary>
	internal static unsafe pcu.CPCURenderedData* CreateRenderedData(int width, int height)
	{
		pcu.CPCURenderedData* self = (pcu.CPCURenderedData*)@new((ulong)sizeof(pcu.CPCURenderedData));
		self->Width = width;
		self->Height = height;
		self->BitsPerPixel = 48;
		self->Stride = ComputeStride(width, 48);
		self->Bits = (byte*)@new((ulong)self->Stride * (ulong)height);
		return self;
	}

	internal static unsafe ushort* RenderedPixel(pcu.CPCURenderedData* self, int x, int y)
	{
		return (ushort*)(self->Bits + (long)y * self->Stride) + x * 3;
	}

	/// <summary>
	/// The picture as a 24-bit bitmap for the screen: the upper 8 bits of each value.
	/// </summary>
	internal static unsafe Bitmap BitmapFromRenderedData(pcu.CPCURenderedData* self)
	{
		Bitmap bitmap = new Bitmap(self->Width, self->Height, PixelFormat.Format24bppRgb);
		BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, self->Width, self->Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		for (int y = 0; y < self->Height; y++)
		{
			byte* to = (byte*)bits.Scan0 + y * bits.Stride;
			ushort* from = RenderedPixel(self, 0, y);
			for (int x = 0; x < self->Width * 3; x += 3)
			{
				to[x] = (byte)(from[x + 2] >> 8);
				to[x + 1] = (byte)(from[x + 1] >> 8);
				to[x + 2] = (byte)(from[x] >> 8);
			}
		}
		bitmap.UnlockBits(bits);
		return bitmap;
	}

	/// <summary>
	/// Counts the pixels by 8-bit level: all three channels together, each channel, and the
	/// brightness (0.299 R + 0.587 G + 0.114 B). The tone curve is not applied to the picture
	/// here, so the brightness before it (CustomCurvePre) is the brightness, and after it
	/// (CustomCurvePost) the same bins until the curve maps them.
	/// </summary>
	internal static unsafe pcu.MANAGED_HISTOGRAM_DATA GetRenderedHistogram(pcu.CPCURenderedData* self)
	{
		uint[] all = new uint[256], r = new uint[256], g = new uint[256], b = new uint[256], brightness = new uint[256];
		for (int y = 0; y < self->Height; y++)
		{
			ushort* p = RenderedPixel(self, 0, y);
			for (int x = 0; x < self->Width; x++, p += 3)
			{
				int red = p[0] >> 8, green = p[1] >> 8, blue = p[2] >> 8;
				r[red]++;
				g[green]++;
				b[blue]++;
				all[red]++;
				all[green]++;
				all[blue]++;
				brightness[(299 * red + 587 * green + 114 * blue + 500) / 1000]++;
			}
		}
		return new pcu.MANAGED_HISTOGRAM_DATA { All = all, R = r, G = g, B = b, Brightness = brightness, CustomCurvePre = (uint[])brightness.Clone(), CustomCurvePost = (uint[])brightness.Clone() };
	}
}
