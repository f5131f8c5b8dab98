namespace pcu
{
	// A rendered picture: size, row length in bytes, bits per pixel and the pixels.
	internal unsafe struct CPCURenderedData
	{
		public int Width;
		public int Height;
		public int Stride;
		public int BitsPerPixel;
		public byte* Bits;
	}
}

internal partial class Module1
{
	internal static unsafe void hsz(pcu.CPCURenderedData* self)
	{
		delete(self->Bits);
		self->Bits = null;
	}
}
