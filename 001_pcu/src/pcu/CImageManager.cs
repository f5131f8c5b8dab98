using System;
using System.Runtime.InteropServices;

namespace pcu
{
	// The loaded image and what was rendered from it.
	internal struct CImageManager
	{
		// GCHandle of the loaded System.Drawing.Bitmap, 0 when none is loaded.
		public IntPtr Source;
		public Block24G Rendered;
	}
}

internal partial class Module1
{
	internal static unsafe void ise(pcu.CImageManager* self)
	{
		if (self->Source != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(self->Source).Free();
			self->Source = IntPtr.Zero;
		}
		DestroyHolder(&self->Rendered);
	}
}
