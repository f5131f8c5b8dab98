// Replaces the Windows SDK types the native half uses: Win32 (CRITICAL_SECTION, GUID, VARIANT),
// COM (IStream, IPicture, _variant_t), MFC (CObject, CArchive, CDumpContext, CBitmap), ATL and
// GDI+ declarations, as native structs of the same layout where the code reads them.
using System.Runtime.InteropServices;

// CRITICAL_SECTION: the first field is a GCHandle to the object Monitor locks; 40 bytes in all.
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct _RTL_CRITICAL_SECTION { public System.IntPtr Lock; }
// VARIANT: the type tag, three reserved words, then the 16-byte value.
internal unsafe struct tagVARIANT { public ushort vt; public ushort Reserved1, Reserved2, Reserved3; public long Value; public long Value2; }
internal struct _variant_t { public tagVARIANT Variant; }
internal unsafe struct _GUID { public uint Data1; public ushort Data2; public ushort Data3; public fixed byte Data4[8]; }
internal struct IStream { }
internal struct IPicture { }
internal struct CObject { }
internal struct CArchive { }
internal struct CDumpContext { }
// An MFC bitmap: the HBITMAP, here a GCHandle to a System.Drawing.Bitmap.
internal struct CBitmap { public System.IntPtr Handle; }

namespace ATL
{
	internal struct CComCriticalSection { public _RTL_CRITICAL_SECTION Section; }
	internal unsafe struct CComBSTR { public char* Bstr; }
	internal struct CComVariant { public tagVARIANT Variant; }
	internal unsafe struct CNilStringData { public IAtlStringMgr* Manager; }
	internal struct CFileTimeSpan { public long Span; }
	internal unsafe struct CHandle { public void* Handle; }
	internal struct IAtlStringMgr { }
	internal struct CAtlStringMgr { public IAtlStringMgr Base; }
	internal struct CAtlReleaseManagedClassFactories { }
	// A heap buffer owned by its holder and freed by FreeHeapPtr.
	internal unsafe struct CHeapPtr { public void* Buffer; }
	internal unsafe struct ahb { public char* Psz; }
	// Trace categories: named, nothing kept.
	internal struct lj { } internal struct ll { } internal struct ln { } internal struct lq { }
	internal struct ls { } internal struct lu { } internal struct lw { } internal struct ly { }
	internal struct ma { } internal struct mc { } internal struct me { } internal struct mg { }
	internal struct mi { } internal struct mk { } internal struct mm { } internal struct mo { }
	internal struct mq { } internal struct ms { } internal struct mu { } internal struct mw { }
	internal struct my { } internal struct na { } internal struct nc { }
	// COM pointer holders: the interface pointer at offset 0.
	internal unsafe struct xm { public void* P; }
	internal unsafe struct xn { public void* P; }
	internal unsafe struct CComPtrIStream { public IStream* P; }
	internal unsafe struct CComPtrIPicture { public IPicture* P; }
	internal unsafe struct NoAddRefReleaseIPicture { public void* P; }

	namespace _ATL_SAFE_ALLOCA_IMPL
	{
		internal unsafe struct CAtlSafeAllocBufferManager { public void* Head; }
	}
}

namespace Gdiplus
{
	internal enum Status { Ok = 0, GenericError = 1, InvalidParameter = 2, OutOfMemory = 3 }
	internal struct GpPath { }
	internal unsafe struct GraphicsPath { public GpPath* NativePath; public Status LastResult; }
	// GDI+ ImageCodecInfo: the strings point into the same buffer, after the records.
	internal unsafe struct ImageCodecInfo
	{
		public System.Guid Clsid, FormatID;
		public char* CodecName, DllName, FormatDescription, FilenameExtension, MimeType;
		public uint Flags, Version, SigCount, SigSize;
		public byte* SigPattern, SigMask;
	}
}
