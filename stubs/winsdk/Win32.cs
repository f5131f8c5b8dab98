// Replaces the Win32, COM, MFC and GDI+ functions the native half calls: critical sections (a
// Monitor on an object held by GCHandle), GetLastError, RaiseException, the MFC/COM error
// throws, BSTR and VARIANT copies, GetObjectW for bitmaps, IsEqualGUID and the GDI+ allocator
// and image-encoder list (from System.Drawing).
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
	internal static unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* section)
	{
		section->Lock = GCHandle.ToIntPtr(GCHandle.Alloc(new object()));
	}

	/// <summary>
	/// InitializeCriticalSectionEx: the spin count and flags change nothing here; never fails.
	/// </summary>
	internal static unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags)
	{
		InitializeCriticalSection(section);
		return 1;
	}

	internal static unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section)
	{
		if (section->Lock != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(section->Lock).Free();
			section->Lock = IntPtr.Zero;
		}
	}

	internal static unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* section)
	{
		Monitor.Enter(GCHandle.FromIntPtr(section->Lock).Target);
	}

	internal static unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* section)
	{
		Monitor.Exit(GCHandle.FromIntPtr(section->Lock).Target);
	}

	internal static uint GetLastError()
	{
		return (uint)Marshal.GetLastWin32Error();
	}

	internal static unsafe void RaiseException(uint code, uint flags, uint argumentCount, ulong* arguments)
	{
		throw new SEHException("Exception 0x" + code.ToString("X8"));
	}

	internal static void AfxThrowMemoryException()
	{
		throw new OutOfMemoryException();
	}

	internal static void AfxThrowOleException(int hr)
	{
		throw new COMException(null, hr);
	}

	internal static void _com_issue_error(int hr) => AfxThrowOleException(hr);

	/// <summary>
	/// A BSTR: the byte length in the 4 bytes before the characters, two zero bytes after them.
	/// </summary>
	internal static unsafe char* SysAllocStringByteLen(sbyte* source, uint length)
	{
		byte* block = (byte*)malloc(4ul + length + 2ul);
		if (block == null)
		{
			return null;
		}
		*(uint*)block = length;
		if (source != null)
		{
			memmove(block + 4, source, length);
		}
		block[4 + length] = 0;
		block[5 + length] = 0;
		return (char*)(block + 4);
	}

	internal static unsafe uint SysStringByteLen(char* bstr)
	{
		return bstr == null ? 0u : ((uint*)bstr)[-1];
	}

	internal static unsafe void VariantInit(tagVARIANT* variant)
	{
		variant->vt = 0;
	}

	/// <summary>
	/// Clears the destination, then copies the source; a BSTR (type 8) gets its own copy.
	/// </summary>
	internal static unsafe int VariantCopy(tagVARIANT* dest, tagVARIANT* source)
	{
		if (dest == source)
		{
			return 0;
		}
		if (dest->vt == 8 && dest->Value != 0)
		{
			free((byte*)dest->Value - 4);
		}
		*dest = *source;
		if (source->vt == 8 && source->Value != 0)
		{
			char* bstr = (char*)source->Value;
			dest->Value = (long)SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
			if (dest->Value == 0)
			{
				dest->vt = 0;
				return -2147024882;
			}
		}
		return 0;
	}

	/// <summary>
	/// GetObjectW for a bitmap handle (a GCHandle of a System.Drawing.Bitmap): fills a 32-byte
	/// BITMAP, or returns its size when buffer is null; 0 when it does not fit.
	/// </summary>
	internal static unsafe int GetObjectW(void* handle, int count, void* buffer)
	{
		if (buffer == null)
		{
			return 32;
		}
		if (count < 32 || handle == null)
		{
			return 0;
		}
		Bitmap bitmap = (Bitmap)GCHandle.FromIntPtr((IntPtr)handle).Target;
		int bits = Image.GetPixelFormatSize(bitmap.PixelFormat);
		int* fields = (int*)buffer;
		fields[0] = 0;
		fields[1] = bitmap.Width;
		fields[2] = bitmap.Height;
		fields[3] = (bitmap.Width * bits + 15) / 16 * 2;
		((ushort*)buffer)[8] = 1;
		((ushort*)buffer)[9] = (ushort)bits;
		((void**)buffer)[3] = null;
		return 32;
	}

	internal static unsafe int IsEqualGUID(_GUID* left, _GUID* right)
	{
		return ((long*)left)[0] == ((long*)right)[0] && ((long*)left)[1] == ((long*)right)[1] ? 1 : 0;
	}

	internal static unsafe void* GdipAlloc(ulong size) => malloc(size);

	internal static unsafe void GdipFree(void* p) => free(p);

	/// <summary>
	/// The installed encoders: their count and the bytes GdipGetImageEncoders needs for them.
	/// </summary>
	internal static unsafe Gdiplus.Status GdipGetImageEncodersSize(uint* numEncoders, uint* size)
	{
		System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
		*numEncoders = (uint)codecs.Length;
		*size = EncodersSize(codecs);
		return Gdiplus.Status.Ok;
	}

	internal static unsafe Gdiplus.Status GdipGetImageEncoders(uint numEncoders, uint size, Gdiplus.ImageCodecInfo* encoders)
	{
		System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
		if (encoders == null || numEncoders != codecs.Length || size != EncodersSize(codecs))
		{
			return Gdiplus.Status.InvalidParameter;
		}
		byte* tail = (byte*)(encoders + codecs.Length);
		for (int i = 0; i < codecs.Length; i++)
		{
			System.Drawing.Imaging.ImageCodecInfo c = codecs[i];
			Gdiplus.ImageCodecInfo* e = encoders + i;
			e->Clsid = c.Clsid;
			e->FormatID = c.FormatID;
			e->CodecName = PutString(ref tail, c.CodecName);
			e->DllName = PutString(ref tail, c.DllName);
			e->FormatDescription = PutString(ref tail, c.FormatDescription);
			e->FilenameExtension = PutString(ref tail, c.FilenameExtension);
			e->MimeType = PutString(ref tail, c.MimeType);
			e->Flags = (uint)c.Flags;
			e->Version = (uint)c.Version;
			byte[][] patterns = c.SignaturePatterns ?? new byte[0][];
			byte[][] masks = c.SignatureMasks ?? new byte[0][];
			e->SigCount = (uint)patterns.Length;
			e->SigSize = patterns.Length == 0 ? 0u : (uint)patterns[0].Length;
			e->SigPattern = PutBytes(ref tail, patterns);
			e->SigMask = PutBytes(ref tail, masks);
		}
		return Gdiplus.Status.Ok;
	}

	private static unsafe uint EncodersSize(System.Drawing.Imaging.ImageCodecInfo[] codecs)
	{
		long size = codecs.Length * sizeof(Gdiplus.ImageCodecInfo);
		foreach (System.Drawing.Imaging.ImageCodecInfo c in codecs)
		{
			foreach (string s in new[] { c.CodecName, c.DllName, c.FormatDescription, c.FilenameExtension, c.MimeType })
			{
				size += ((s ?? "").Length + 1) * 2;
			}
			foreach (byte[][] set in new[] { c.SignaturePatterns, c.SignatureMasks })
			{
				foreach (byte[] b in set ?? new byte[0][])
				{
					size += b.Length;
				}
			}
		}
		return (uint)size;
	}

	private static unsafe char* PutString(ref byte* tail, string s)
	{
		char* start = (char*)tail;
		s = s ?? "";
		for (int i = 0; i < s.Length; i++)
		{
			start[i] = s[i];
		}
		start[s.Length] = '\0';
		tail += (s.Length + 1) * 2;
		return start;
	}

	private static unsafe byte* PutBytes(ref byte* tail, byte[][] set)
	{
		byte* start = tail;
		foreach (byte[] b in set)
		{
			Marshal.Copy(b, 0, (IntPtr)tail, b.Length);
			tail += b.Length;
		}
		return start;
	}
}
