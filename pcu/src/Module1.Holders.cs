/*
 * Small helpers that back the native-style containers and holders used elsewhere in Module1. Most
 * of them read or write the first pointer-sized field of a holder struct, such as a shared service
 * pointer, a vector iterator or a string handle, and treat that field as the whole state. The
 * allocators get buffers from @new under overflow-checked size limits, and the matching Free
 * methods hand those buffers to delete. The Construct...Guarded methods copy a value into a slot
 * and delete that slot if the copy throws. SharedRenderedData elements are 16 bytes and wide chars
 * are 2 bytes, and the allocation limits, byte counts and iterator steps all depend on those
 * sizes. The rest forward to the C runtime, GDI+ and Win32, or register exit handlers and set
 * moduleInitialized.
 */
using pcu;
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Copies the adliteminfo range [_First, _Last) into uninitialised storage at _Dest and returns
	/// the value that CopyConstructAdlItemRange returns.
	/// </summary>
	internal static unsafe pcu._adliteminfo* CopyNonscalarAdl(pcu._adliteminfo* _First, pcu._adliteminfo* _Last, pcu._adliteminfo* _Dest, std.AdlInfoAllocatorWrap* _Al)
	{
		std._Nonscalar_ptr_iterator_tag val = default(std._Nonscalar_ptr_iterator_tag);
		// The default nonscalar tag selects the element-by-element copy in CopyConstructAdlItemRange, so each item is
		// copied individually rather than as a raw block.
		return CopyConstructAdlItemRange(_First, _Last, _Dest, _Al, 0uL, val);
	}

	/// <summary>
	/// An AdlItemVectorIterator holds only a raw element pointer in its first 8 bytes, so reading
	/// that field gives the element it points at.
	/// </summary>
	internal static unsafe pcu._adliteminfo* GetAdlItemBegin(std.AdlItemVectorIterator* self)
	{
		return *(pcu._adliteminfo**)self;
	}

	/// <summary>
	/// Same layout as the adliteminfo iterator: the first 8 bytes are the element pointer.
	/// </summary>
	internal static unsafe pcu._wbiteminfo* GetWbItemBegin(std.WbItemVectorIterator* self)
	{
		return *(pcu._wbiteminfo**)self;
	}

	/// <summary>
	/// Returns an empty tag value. Its type alone picks the element-by-element copy path when
	/// passed to the range-copy helpers, and the two pointers are not read.
	/// </summary>
	internal static unsafe std._Nonscalar_ptr_iterator_tag NonscalarIteratorTagWb(pcu._wbiteminfo* first, pcu._wbiteminfo* last)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	internal static unsafe std._Nonscalar_ptr_iterator_tag NonscalarIteratorTagAdl(pcu._adliteminfo* first, pcu._adliteminfo* last)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	/// <summary>
	/// Ignores its argument and always returns null.
	/// </summary>
	internal static unsafe pcu._wbiteminfo* NullWbItemPointer(pcu._wbiteminfo* unused)
	{
		return null;
	}

	internal static unsafe pcu._adliteminfo* NullAdlItemPointer(pcu._adliteminfo* unused)
	{
		return null;
	}

	/// <summary>
	/// flag is set only after construction succeeds. The finally block deletes the slot only if CopyConstructWbItem
	/// threw. A null _Ptr skips construction and counts as success.
	/// </summary>
	internal static unsafe void ConstructWbItemGuarded(std.WbInfoAllocatorWrap* self, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopyConstructWbItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// This is the same guarded pattern as the wbiteminfo version, with CopyConstructAdjItem doing the construction.
	/// The cleanup in finally runs only when CopyConstructAdjItem throws.
	/// </summary>
	internal static unsafe void ConstructAdlItemGuarded(std.AdlInfoAllocatorWrap* self, pcu._adliteminfo* _Ptr, pcu._adliteminfo* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopyConstructAdjItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged. No copy is made.
	/// </summary>
	internal static unsafe pcu._wbiteminfo* IdentityWbItemPointer(pcu._wbiteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same guarded construction as ConstructWbItemGuarded, taking the unwrapped allocator type.
	/// _Al is not read.
	/// </summary>
	internal static unsafe void ConstructWbItemAllocGuarded(std.WbInfoAllocator* _Al, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopyConstructWbItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal static unsafe pcu._adliteminfo* IdentityAdlItemPointer(pcu._adliteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded adliteminfo construction for the unwrapped allocator type. Only CopyConstructAdjItem
	/// can leave flag false, and then the slot is deleted.
	/// </summary>
	internal static unsafe void ConstructAdlItemAllocGuarded(std.AdlInfoAllocator* _Al, pcu._adliteminfo* _Ptr, pcu._adliteminfo* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopyConstructAdjItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// A third copy of the guarded wbiteminfo construction, for the unwrapped allocator. self is
	/// not used.
	/// </summary>
	internal static unsafe void ConstructWbItemAllocOwned(std.WbInfoAllocator* self, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopyConstructWbItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// Guarded adliteminfo construction. A null _Ptr counts as success and nothing is built.
	/// </summary>
	internal static unsafe void ConstructAdlItemAllocOwned(std.AdlInfoAllocator* self, pcu._adliteminfo* _Ptr, pcu._adliteminfo* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopyConstructAdjItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// Math.Abs throws OverflowException for int.MinValue, because its positive value does not fit
	/// in an int.
	/// </summary>
	internal static int AbsoluteValue(int _X)
	{
		return Math.Abs(_X);
	}

	/// <summary>
	/// _N counts wide chars, so it is doubled into a byte count for memmove. For example, 5 chars
	/// move 10 bytes. memmove allows the two regions to overlap.
	/// </summary>
	internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N)
	{
		return (char*)memmove((ushort*)_S1, (ushort*)_S2, _N * 2L);
	}

	/// <summary>
	/// A zero count returns _First1 without calling memmove. Otherwise this behaves like wmemmove
	/// and returns the pointer that memmove returns.
	/// </summary>
	internal static unsafe char* CopyWideChars(char* _First1, char* _First2, ulong _Count)
	{
		char* result;
		if (_Count == 0uL)
		{
			result = _First1;
		}
		else
		{
			result = (char*)memmove((ushort*)_First1, (ushort*)_First2, _Count * 2L);
		}
		return result;
	}

	/// <summary>
	/// Copies one 2-byte code unit through a short view, so the bits are moved as they are.
	/// </summary>
	internal static unsafe void AssignWideChar(char* _Left, char* _Right)
	{
		*(short*)_Left = *(short*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool WideCharEquals(char* _Left, char* _Right)
	{
		return *(short*)_Left == *(short*)_Right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GuidEquals(_GUID* guidOne, _GUID* guidOther)
	{
		int result;
		// IsEqualGUID gives an int, and any nonzero value is turned into true.
		if (IsEqualGUID(guidOne, guidOther) == 0)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	/// <summary>
	/// Memory from AllocateRaw comes from malloc, so it must be released with FreeRaw (free) and
	/// not with delete or GdipFree.
	/// </summary>
	internal static unsafe void* AllocateRaw(ulong nBytes)
	{
		return malloc(nBytes);
	}

	internal static unsafe void FreeRaw(void* p)
	{
		free(p);
	}

	internal static uint GetSentinelValue()
	{
		return 3u;
	}

	/// <summary>
	/// Returns lp unchanged and ignores the second argument, so the caller gets back the same
	/// buffer it passed in.
	/// </summary>
	internal static unsafe char* ConvertToWideEx(char* lp, uint unused)
	{
		return lp;
	}

	internal static unsafe void RegisterExitHandler4()
	{
		// ExitHandler4 is registered to run at process exit. Registering it again would run it twice.
		_atexit_m((delegate*<void>)&ExitHandler4);
	}

	internal static unsafe void ShutdownCleanupFlag()
	{
		InitializeModuleCore();
		// InitializeModuleCore runs before moduleInitialized is set, so moduleInitialized is true only once InitializeModuleCore has returned.
		moduleInitialized = true;
	}

	/// <summary>
	/// Reinterprets the pointer with no conversion or offset. The start of a CPCURenderedData is
	/// read as a nikon_render_data.
	/// </summary>
	internal static unsafe nikon_render_data* AsRenderData(CPCURenderedData* renderedData)
	{
		return (nikon_render_data*)renderedData;
	}

	/// <summary>
	/// Memory that came from GdipAlloc must go back through GdipFree, and this wrapper and
	/// FreeGdiplusBuffer both do that.
	/// </summary>
	internal static unsafe void FreeGdiplusMemory(void* in_pVoid)
	{
		GdipFree(in_pVoid);
	}

	internal static unsafe void* AllocGdiplusMemory(ulong in_size)
	{
		return GdipAlloc(in_size);
	}

	internal static unsafe void FreeGdiplusBuffer(void* in_pVoid)
	{
		GdipFree(in_pVoid);
	}

	/// <summary>
	/// Overwrites the native pointer in the wrapper's first field. Any earlier native path stored
	/// there is not released here.
	/// </summary>
	internal static unsafe void SetGraphicsPathNative(Gdiplus.GraphicsPath* path, Gdiplus.GpPath* nativePath)
	{
		*(Gdiplus.GpPath**)path = nativePath;
	}

	/// <summary>
	/// The count and byte size written here let the caller allocate a buffer of that many bytes
	/// before GetImageEncoders fills it, so this call comes first.
	/// </summary>
	internal static unsafe Gdiplus.Status GetImageEncodersSize(uint* numEncoders, uint* size)
	{
		return GdipGetImageEncodersSize(numEncoders, size);
	}

	internal static unsafe Gdiplus.Status GetImageEncoders(uint numEncoders, uint size, Gdiplus.ImageCodecInfo* encoders)
	{
		return GdipGetImageEncoders(numEncoders, size, encoders);
	}

	/// <summary>
	/// Rounds the row's bit count up to a multiple of 32 and converts it to bytes, so each row
	/// starts on a 4-byte boundary. For example, width 10 at 24 bpp gives 240 bits, (240 + 31) / 32
	/// = 8 words, which is 32 bytes. The product nWidth * nBPP is plain int arithmetic.
	/// </summary>
	internal static int ComputeStride(int nWidth, int nBPP)
	{
		return (nWidth * nBPP + 31) / 32 * 4;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool InitializeGraphicsState()
	{
		// The state from GetRendererState is discarded. The result is always true, whatever
		// StartRenderer does.
		GetRendererState();
		StartRenderer();
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsRenderReady()
	{
		// Asks for the current renderer state and reports whether it is started, without starting
		// anything.
		return IsRendererStarted(GetRendererState());
	}

	/// <summary>
	/// Zeroes the manager's first 8-byte field and returns self, so the call can be used as an
	/// initialiser expression.
	/// </summary>
	internal static unsafe ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* ClearAllocaHandle(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal static unsafe std.wstring* AssignContainer(std.wstring* self, std.wstring* _Right)
	{
		// Assigning a string to itself skips both steps. Without this check, TidyWString would
		// empty _Right before it is read.
		if (self != _Right)
		{
			// Clearing first frees the old elements before AssignMovedWString copies _Right in.
			TidyWString(self, true, 0uL);
			AssignMovedWString(self, _Right);
		}
		return self;
	}

	/// <summary>
	/// Releases the string's storage through TidyWString with the same arguments that
	/// AssignContainer uses before a move.
	/// </summary>
	internal static unsafe void ResetContainer(std.wstring* self)
	{
		TidyWString(self, true, 0uL);
	}

	/// <summary>
	/// Like the other Get...Pointer methods on shared holders, this returns the raw interface
	/// pointer in the holder's first field. No reference is added and ownership stays with the
	/// holder.
	/// </summary>
	internal static unsafe INikonImage* GetImagePointer(SharedImage* self)
	{
		return *(INikonImage**)self;
	}

	internal static unsafe INikonImageRenderService* GetRenderServicePointer(SharedRenderService* self)
	{
		return *(INikonImageRenderService**)self;
	}

	internal static unsafe void DestroyHolder(RenderedDataVector* self)
	{
		DestroyRenderedDataVector(self);
	}

	/// <summary>
	/// Copies the first 8 bytes of the vector into the iterator, so the iterator points at the
	/// vector's first element.
	/// </summary>
	internal static unsafe std.RenderedDataVectorIterator* CopyHolderPointer(RenderedDataVector* self, std.RenderedDataVectorIterator* _Ptr)
	{
		*(long*)_Ptr = *(long*)self;
		return _Ptr;
	}

	internal static unsafe INikonImageLoadService* GetLoadServicePointer(SharedLoadService* self)
	{
		return *(INikonImageLoadService**)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasLoadService(SharedLoadService* self)
	{
		int result;
		// The holder counts as having a service whenever its stored pointer is nonzero. The
		// pointer is not checked for validity.
		if (*(long*)self == 0L)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	internal static unsafe CBitmap* GetBitmapPointer(SharedBitmap* self)
	{
		return *(CBitmap**)self;
	}

	/// <summary>
	/// Stores psz as the handle's only state and returns self. The chars are not copied, so psz
	/// must outlive the handle.
	/// </summary>
	internal static unsafe ATL.ahb* SetStringHandle(ATL.ahb* self, char* psz)
	{
		*(char**)self = psz;
		return self;
	}

	/// <summary>
	/// Has an empty body, so a value set by SetStringHandle stays in place.
	/// </summary>
	internal static unsafe void ResetStringHandle(ATL.ahb* self)
	{
	}

	internal static unsafe char* GetStringHandle(ATL.ahb* self)
	{
		return *(char**)self;
	}

	internal static unsafe INikonDebayerService* GetDebayerServicePointer(SharedDebayerService* self)
	{
		return *(INikonDebayerService**)self;
	}

	internal static unsafe INikonStockFilterComposerService* GetStockFilterServicePointer(SharedStockFilterService* self)
	{
		return *(INikonStockFilterComposerService**)self;
	}

	internal static unsafe INikonFilterComposer* GetFilterComposerPointer(SharedFilterComposer* self)
	{
		return *(INikonFilterComposer**)self;
	}

	internal static unsafe SharedRenderedData* GetFirstElement(std.RenderedDataVectorIterator* self)
	{
		return *(SharedRenderedData**)self;
	}

	/// <summary>
	/// Zeroes the stored element pointer, which gives a null iterator that compares equal to any
	/// other null iterator.
	/// </summary>
	internal static unsafe std.RenderedDataVectorConstIterator* ClearIteratorPointer(std.RenderedDataVectorConstIterator* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal static unsafe SharedRenderedData* GetIteratorTarget(std.RenderedDataVectorConstIterator* self)
	{
		return *(SharedRenderedData**)self;
	}

	/// <summary>
	/// 16 is the size of one SharedRenderedData element, matching the _Count * 16 allocations. Changing the
	/// element layout requires changing this stride.
	/// </summary>
	internal static unsafe std.RenderedDataVectorConstIterator* AdvanceIterator(std.RenderedDataVectorConstIterator* self)
	{
		*(long*)self += 16L;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEquals(std.RenderedDataVectorConstIterator* self, std.RenderedDataVectorConstIterator* _Right)
	{
		// Iterators are compared by address only, so two iterators into different vectors that
		// hold the same address are equal.
		return *(long*)self != *(long*)_Right;
	}

	internal static unsafe CPCURenderedData* GetRenderedDataPointer(SharedRenderedData* self)
	{
		return *(CPCURenderedData**)self;
	}

	/// <summary>
	/// Offset 0 and a count of ulong.MaxValue make AssignWSubstring take all of _Right, so self
	/// becomes a full copy of _Right.
	/// </summary>
	internal static unsafe std.wstring* ClearContainerRange(std.wstring* self, std.wstring* _Right)
	{
		return AssignWSubstring(self, _Right, 0uL, 18446744073709551615uL);
	}

	internal static unsafe std.WideCharAllocator* GetStringAllocator(std.WideCharAllocator* self)
	{
		return self;
	}

	/// <summary>
	/// Has an empty body, so nothing about the allocator is copied.
	/// </summary>
	internal static unsafe void NoOpAssignString(std.WStringAlloc* self, std.WideCharAllocatorWrap* other)
	{
	}

	internal static unsafe std.WideCharAllocatorWrap* ReturnStringArg(std.WStringAlloc* self, std.WideCharAllocatorWrap* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe INikonImageRenderService* GetRenderServiceFromHolder(std.RenderServicePtr* self)
	{
		return *(INikonImageRenderService**)self;
	}

	/// <summary>
	/// Has an empty body, so the range is neither touched nor destroyed here.
	/// </summary>
	internal static unsafe void NoOpHolderRange(RenderedDataVector* self, SharedRenderedData* first, SharedRenderedData* last)
	{
	}

	internal static unsafe std.SharedRenderedDataAllocator* IdentityAllocator(std.SharedRenderedDataAllocator* self)
	{
		return self;
	}

	internal static unsafe std.SharedRenderedDataAllocatorWrap* IdentityAllocatorRef(std.RenderedDataVectorAlloc* self, std.SharedRenderedDataAllocatorWrap* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe INikonImageLoadService* GetLoadServiceFromHolder(std.LoadServicePtr* self)
	{
		return *(INikonImageLoadService**)self;
	}

	internal static unsafe INikonDebayerService* GetDebayerFromHolder(std.DebayerServicePtr* self)
	{
		return *(INikonDebayerService**)self;
	}

	internal static unsafe INikonStockFilterComposerService* GetStockFilterFromHolder(std.StockFilterServicePtr* self)
	{
		return *(INikonStockFilterComposerService**)self;
	}

	internal static unsafe INikonFilterComposer* GetFilterFromHolder(std.FilterComposerPtr* self)
	{
		return *(INikonFilterComposer**)self;
	}

	/// <summary>
	/// Stores only the element pointer. The container argument is not recorded, so the iterator
	/// cannot detect when it is no longer valid.
	/// </summary>
	internal static unsafe std.RenderedDataVectorIterator* InitVectorIterator(std.RenderedDataVectorIterator* self, SharedRenderedData* _Parg, std._Container_base0* _Pvector)
	{
		*(SharedRenderedData**)self = _Parg;
		return self;
	}

	internal static unsafe SharedRenderedData* GetVectorPointer(std.RenderedDataVectorIterator* self)
	{
		return *(SharedRenderedData**)self;
	}

	/// <summary>
	/// Steps one 16-byte SharedRenderedData element, the same stride as AdvanceIterator.
	/// </summary>
	internal static unsafe std.RenderedDataVectorIterator* AdvanceVectorIterator(std.RenderedDataVectorIterator* self)
	{
		*(long*)self += 16L;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(std.RenderedDataVectorConstIterator* self, std.RenderedDataVectorConstIterator* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

	internal static unsafe CPCURenderedData* GetRenderedDataFromHandle(std.SharedRenderedDataPtr* self)
	{
		return *(CPCURenderedData**)self;
	}

	internal static unsafe SharedRenderedData* IdentityPointer(SharedRenderedData* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Does the same as ClearContainerRange: it assigns all of _Right to self, so self is not left
	/// empty.
	/// </summary>
	internal static unsafe std.wstring* EraseAllElements(std.wstring* self, std.wstring* _Right)
	{
		return AssignWSubstring(self, _Right, 0uL, 18446744073709551615uL);
	}

	internal static unsafe std.WideCharAllocatorWrap* GetStringAllocatorRef(std.WideCharAllocatorWrap* self)
	{
		return self;
	}

	internal static unsafe void FreeStringBuffer(std.WideCharAllocatorWrap* self, char* _Ptr, ulong _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// ulong.MaxValue / 16, the same element limit that the 16-byte element allocators use.
	/// </summary>
	internal static unsafe ulong GetMaxHolderSize(RenderedDataVector* self)
	{
		return 1152921504606846975uL;
	}

	internal static unsafe std.SharedRenderedDataAllocatorWrap* IdentityBufferAllocator(std.SharedRenderedDataAllocatorWrap* self)
	{
		return self;
	}

	/// <summary>
	/// The count is ignored. delete frees the block from AllocateElements without running any
	/// element destructors.
	/// </summary>
	internal static unsafe void FreeElementBuffer(std.SharedRenderedDataAllocatorWrap* self, SharedRenderedData* _Ptr, ulong _Count)
	{
		delete(_Ptr);
	}

	internal static unsafe std.RenderedDataVectorConstIterator* InitIteratorFromPointer(std.RenderedDataVectorConstIterator* self, SharedRenderedData* _Parg, std._Container_base0* _Pvector)
	{
		*(SharedRenderedData**)self = _Parg;
		return self;
	}

	internal static unsafe void NoOpIteratorCopy(std.RenderedDataVectorConstIterator* self, std.RenderedDataVectorConstIterator* other)
	{
	}

	internal static unsafe std.WStringConstIterator* InitStringPointer(std.WStringConstIterator* self, char* _Parg, std._Container_base0* _Pstring)
	{
		*(char**)self = _Parg;
		return self;
	}

	internal static unsafe void FreeCharBuffer(std.WideCharAllocator* self, char* _Ptr, ulong unused)
	{
		delete(_Ptr);
	}

	internal static unsafe void FreeElementBufferAlloc(std.SharedRenderedDataAllocator* self, SharedRenderedData* _Ptr, ulong unused)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Returns an uninitialised block of _Count 16-byte elements. For example, 3 elements take 48
	/// bytes.
	/// </summary>
	internal static unsafe SharedRenderedData* AllocateElements(std.SharedRenderedDataAllocatorWrap* self, ulong _Count)
	{
		void* result = null;
		// A zero count skips allocation and returns null without calling ThrowBadAlloc. Callers must accept
		// null for an empty request.
		if (_Count != 0uL)
		{
			// 1152921504606846975 is ulong.MaxValue / 16. It is the largest count whose 16-byte
			// total fits in ulong, so the checked multiply cannot throw. A larger count leaves
			// result null and goes to ThrowBadAlloc.
			if (1152921504606846975uL >= _Count)
			{
				result = @new(checked(_Count * 16uL));
			}
			if (result == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (SharedRenderedData*)result;
	}

	internal static unsafe ulong GetMaxElementCount(std.SharedRenderedDataAllocatorWrap* self)
	{
		return 1152921504606846975uL;
	}

	internal static unsafe std.WStringIterator* InitCharPointer(std.WStringIterator* self, char* _Parg, std._Container_base0* _Pstring)
	{
		*(char**)self = _Parg;
		return self;
	}

	internal static unsafe ulong GetMaxVectorSize(std.wstring* self)
	{
		return 9223372036854775806uL;
	}

	/// <summary>
	/// Same checks and result as AllocateElements, for the unwrapped allocator type. A zero count
	/// returns null, and a count over ulong.MaxValue / 16 reaches ThrowBadAlloc.
	/// </summary>
	internal static unsafe SharedRenderedData* AllocateElementsAlloc(std.SharedRenderedDataAllocator* self, ulong _Count)
	{
		void* result = null;
		if (_Count != 0uL)
		{
			if (1152921504606846975uL >= _Count)
			{
				result = @new(checked(_Count * 16uL));
			}
			if (result == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (SharedRenderedData*)result;
	}

	internal static unsafe ulong GetMaxAllocCount(std.SharedRenderedDataAllocator* _Al)
	{
		return 1152921504606846975uL;
	}

	internal static unsafe char* AllocateWideChars(std.WideCharAllocatorWrap* self, ulong _Count)
	{
		void* result = null;
		if (_Count != 0uL)
		{
			// 9223372036854775807 is ulong.MaxValue / 2, the largest char count whose 2-byte total
			// fits. A larger count falls through to ThrowBadAlloc.
			if (9223372036854775807uL >= _Count)
			{
				result = @new(checked(_Count * 2uL));
			}
			if (result == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (char*)result;
	}

	internal static unsafe ulong GetMaxWideCharCount(std.WideCharAllocatorWrap* self)
	{
		return 9223372036854775807uL;
	}

	internal static unsafe ulong GetMaxAllocElementCount(std.SharedRenderedDataAllocator* self)
	{
		return 1152921504606846975uL;
	}

	/// <summary>
	/// Wide-char allocation for the unwrapped allocator type. For example, 8 chars request 16
	/// bytes, and a zero count returns null without any call to ThrowBadAlloc.
	/// </summary>
	internal static unsafe char* AllocateCharBuffer(std.WideCharAllocator* self, ulong _Count)
	{
		void* result = null;
		if (_Count != 0uL)
		{
			if (9223372036854775807uL >= _Count)
			{
				result = @new(checked(_Count * 2uL));
			}
			if (result == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (char*)result;
	}

	internal static unsafe ulong GetMaxCharCount(std.WideCharAllocator* _Al)
	{
		return 9223372036854775807uL;
	}

	/// <summary>
	/// Subtracts the stored addresses and shifts right by 1 to turn bytes into 2-byte chars. For
	/// example, addresses 20 bytes apart give 10. The result is negative when self comes before
	/// _Right.
	/// </summary>
	internal static unsafe long ComputePointerDistance(std.WStringIterator* self, std.WStringIterator* _Right)
	{
		return (*(long*)self - *(long*)_Right) >> 1;
	}

	internal static unsafe ulong GetMaxStringLength(std.WideCharAllocator* self)
	{
		return 9223372036854775807uL;
	}

	internal static unsafe void NoOpStringAssign(std.WStringIterator* self, std.WStringIterator* other)
	{
	}

	/// <summary>
	/// Returns true when the stored pointer is nonzero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNullHolder(SharedImage* _Left, void* _Right)
	{
		return *(long*)_Left != 0L;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNullLoadHolder(SharedLoadService* _Left, void* unused)
	{
		// True only when the stored service pointer is zero. The second argument is not read.
		return *(long*)_Left == 0L;
	}

	/// <summary>
	/// Forwards to QueryPictureControlAdjustment. What it returns, including on failure, is decided
	/// there.
	/// </summary>
	internal static unsafe INikonImageAdjustment_PictureControl* GetPictureControlAdjustment(INikonImage* pImage)
	{
		return QueryPictureControlAdjustment(pImage);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNullImageHolder(SharedImage* _Left, void* unused)
	{
		return *(long*)_Left == 0L;
	}

	internal static unsafe INikonImageAdjustment_ExposureSettings* GetExposureAdjustment(INikonImage* pImage)
	{
		return QueryExposureAdjustment(pImage);
	}

	internal static unsafe INikonImageAdjustment_WhiteBalance* GetWhiteBalanceAdjustment(INikonImage* pImage)
	{
		return QueryWhiteBalanceAdjustment(pImage);
	}

	internal static unsafe INikonImageAdjustment_Transform* GetTransformAdjustment(INikonImage* pImage)
	{
		return QueryTransformAdjustment(pImage);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool StringNotEquals(std.@string* _Left, sbyte* _Right)
	{
		return CompareString(_Left, _Right) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNullRenderHolder(SharedRenderService* _Left, void* unused)
	{
		return *(long*)_Left == 0L;
	}

	internal static ulong CheckedAddSize(ulong tLeft, ulong tRight)
	{
		ulong result = 0uL;
		// Tests for room before adding, so the check itself cannot wrap. For example, tLeft =
		// ulong.MaxValue - 5 and tRight = 6 gives 5 >= 6, which is false, so ThrowIfFailed is
		// called. If that call returns, the result is 0.
		if (18446744073709551615uL - tLeft >= tRight)
		{
			result = tLeft + tRight;
		}
		else
		{
			ThrowIfFailed(-2147024362);
		}
		return result;
	}

	internal static unsafe std.wstring* IdentityVector(std.wstring* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Always false, whatever is passed in.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NeverEqualStrings(std.WideCharAllocatorWrap* _Left, std.WideCharAllocatorWrap* _Right)
	{
		return false;
	}

	internal static unsafe SharedRenderedData* IdentityElementPointer(SharedRenderedData* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Copies the 8-byte pointer value and not the chars it points at. A null _Ptr is treated as
	/// success.
	/// </summary>
	internal static unsafe void ConstructStringPtrGuarded(std.WideCharAllocatorWrap* self, char** _Ptr, char** _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				*(long*)_Ptr = *(long*)_Val;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal static unsafe void NoOpStringPtrDestroy(std.WideCharAllocatorWrap* self, char** _Ptr)
	{
	}

	internal static unsafe char* IdentityCharPointer(char* _Val)
	{
		return _Val;
	}

	internal static unsafe SharedRenderedData* IdentityElementRef(SharedRenderedData* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Swaps only the two stored pointers. Neither object is touched and no reference counts
	/// change. The Swap methods below follow the same three-step pattern.
	/// </summary>
	internal static unsafe void SwapImagePointers(INikonImage** _Left, INikonImage** _Right)
	{
		INikonImage* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal static unsafe void SwapRenderServicePointers(INikonImageRenderService** _Left, INikonImageRenderService** _Right)
	{
		INikonImageRenderService* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal static unsafe void SwapLoadServicePointers(INikonImageLoadService** _Left, INikonImageLoadService** _Right)
	{
		INikonImageLoadService* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal static unsafe void SwapBitmapPointers(CBitmap** _Left, CBitmap** _Right)
	{
		CBitmap* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	internal static unsafe void SwapRenderedDataPointers(CPCURenderedData** _Left, CPCURenderedData** _Right)
	{
		CPCURenderedData* ptr = *_Left;
		*_Left = *_Right;
		*_Right = ptr;
	}

	/// <summary>
	/// Same 16-byte element allocation as AllocateElements. The second argument is not read.
	/// </summary>
	internal static unsafe SharedRenderedData* AllocateElementArray(ulong _Count, SharedRenderedData* unused)
	{
		void* result = null;
		if (_Count != 0uL)
		{
			if (1152921504606846975uL >= _Count)
			{
				result = @new(checked(_Count * 16uL));
			}
			if (result == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (SharedRenderedData*)result;
	}

	internal static unsafe char* AllocateCharArray(ulong _Count, char* unused)
	{
		void* result = null;
		if (_Count != 0uL)
		{
			if (9223372036854775807uL >= _Count)
			{
				result = @new(checked(_Count * 2uL));
			}
			if (result == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (char*)result;
	}

	internal static unsafe INikonImageRenderService* GetRenderServiceHandle(SharedRenderService* self)
	{
		return *(INikonImageRenderService**)self;
	}

	internal static unsafe INikonImageLoadService* GetLoadServiceHandle(SharedLoadService* self)
	{
		return *(INikonImageLoadService**)self;
	}

	/// <summary>
	/// Compares the stored char addresses, not the string contents.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CharPointersEqual(std.WStringIterator* self, std.WStringIterator* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

	internal static unsafe char* GetStringPointer(std.WStringConstIterator* self)
	{
		return *(char**)self;
	}

	internal static unsafe char* GetCharPointer(std.WStringIterator* self)
	{
		return *(char**)self;
	}

	/// <summary>
	/// Always true, so any two allocators of this type count as interchangeable.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AlwaysEqualStrings(std.WideCharAllocatorWrap* _Left, std.WideCharAllocatorWrap* _Right)
	{
		return true;
	}

	internal static unsafe SharedRenderedData* IdentityArg(SharedRenderedData* _Arg)
	{
		return _Arg;
	}

	internal static unsafe SharedRenderedData* IdentityArgPointer(SharedRenderedData* _Arg)
	{
		return _Arg;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AlwaysEqualAllocators(std.WideCharAllocator* left, std.WideCharAllocator* right)
	{
		return true;
	}

	internal static unsafe char** IdentityCharPointerRef(char** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies the pointer value stored in _Val into the slot at _Ptr. delete runs only if that copy
	/// throws.
	/// </summary>
	internal static unsafe void ConstructCharPtrGuarded(std.WideCharAllocator* _Al, char** _Ptr, char** _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				*(long*)_Ptr = *(long*)_Val;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal static unsafe void NoOpCharPtrDestroy(std.WideCharAllocator* _Al, char** _Ptr)
	{
	}

	internal static unsafe std._Nonscalar_ptr_iterator_tag NonscalarIteratorTagElem(SharedRenderedData* first, SharedRenderedData* last)
	{
		std._Nonscalar_ptr_iterator_tag result = default(std._Nonscalar_ptr_iterator_tag);
		return result;
	}

	internal static unsafe INikonImage** IdentityImagePointerRef(INikonImage** _Arg)
	{
		return _Arg;
	}

	internal static unsafe INikonImageRenderService** IdentityRenderServicePointerRef(INikonImageRenderService** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies the range [_First, _Last) into raw storage at _Dest and returns the value that
	/// CopyConstructSharedRenderedDataRange returns.
	/// </summary>
	internal static unsafe SharedRenderedData* CopyElementsAlloc(SharedRenderedData* _First, SharedRenderedData* _Last, SharedRenderedData* _Dest, std.SharedRenderedDataAllocatorWrap* _Al)
	{
		std._Nonscalar_ptr_iterator_tag val = default(std._Nonscalar_ptr_iterator_tag);
		// The nonscalar tag makes CopyConstructSharedRenderedDataRange copy element by element, since SharedRenderedData is copied through
		// CopySharedRenderedDataPtr.
		return CopyConstructSharedRenderedDataRange(_First, _Last, _Dest, _Al, 0uL, val);
	}

	internal static unsafe INikonImageLoadService** IdentityLoadServicePointerRef(INikonImageLoadService** _Arg)
	{
		return _Arg;
	}

	internal static unsafe CBitmap** IdentityBitmapPointerRef(CBitmap** _Arg)
	{
		return _Arg;
	}

	internal static unsafe CPCURenderedData** IdentityRenderedDataPointerRef(CPCURenderedData** _Arg)
	{
		return _Arg;
	}

	internal static unsafe void* DestroyRenderedData(CPCURenderedData* renderedData, uint flags)
	{
		DestructRenderedData(renderedData);
		// DestructRenderedData always runs. The memory itself is freed only when bit 0 of flags is set. The
		// returned pointer no longer refers to valid memory in that case and must not be used.
		if ((flags & 1u) != 0u)
		{
			delete(renderedData);
		}
		return renderedData;
	}

	/// <summary>
	/// Same pointer-value copy as ConstructCharPtrGuarded, with self unused.
	/// </summary>
	internal static unsafe void ConstructCharPtrCopy(std.WideCharAllocator* self, char** _Ptr, char** _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				*(long*)_Ptr = *(long*)_Val;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal static unsafe void NoOpCharPtrClear(std.WideCharAllocator* self, char** _Ptr)
	{
	}

	internal static unsafe SharedRenderedData* IdentitySourcePointer(SharedRenderedData* _Src)
	{
		return _Src;
	}

	/// <summary>
	/// Calls CopyConstructSharedRenderedDataRange with the same arguments and tag as
	/// CopyElementsAlloc, so the two give the same result.
	/// </summary>
	internal static unsafe SharedRenderedData* CopyElementsAllocFallback(SharedRenderedData* _First, SharedRenderedData* _Last, SharedRenderedData* _Dest, std.SharedRenderedDataAllocatorWrap* _Al)
	{
		std._Nonscalar_ptr_iterator_tag val = default(std._Nonscalar_ptr_iterator_tag);
		return CopyConstructSharedRenderedDataRange(_First, _Last, _Dest, _Al, 0uL, val);
	}

	/// <summary>
	/// Stores the pointer and returns _Dest, so the assignment can be chained.
	/// </summary>
	internal static unsafe SharedRenderedData** AssignElementPointer(SharedRenderedData** _Dest, SharedRenderedData* _Src)
	{
		*_Dest = _Src;
		return _Dest;
	}

	internal static unsafe SharedRenderedData* NullElementPointer(SharedRenderedData* unused)
	{
		return null;
	}

	/// <summary>
	/// CopySharedRenderedDataPtr fills the 16-byte element. If it throws, the finally block deletes the slot before the
	/// exception propagates.
	/// </summary>
	internal static unsafe void ConstructElementGuarded(std.SharedRenderedDataAllocatorWrap* self, SharedRenderedData* _Ptr, SharedRenderedData* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopySharedRenderedDataPtr((std.SharedRenderedDataPtr*)_Ptr, (std.SharedRenderedDataPtr*)_Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal static unsafe SharedRenderedData* IdentityElementSource(SharedRenderedData* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same as ConstructElementGuarded, for the unwrapped allocator. _Al is not read.
	/// </summary>
	internal static unsafe void ConstructElementGuardedAlloc(std.SharedRenderedDataAllocator* _Al, SharedRenderedData* _Ptr, SharedRenderedData* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopySharedRenderedDataPtr((std.SharedRenderedDataPtr*)_Ptr, (std.SharedRenderedDataPtr*)_Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// One guarded element copy, the same as ConstructElementGuardedAlloc. A null _Ptr is skipped
	/// and a throw deletes the slot.
	/// </summary>
	internal static unsafe void ConstructElementRangeGuarded(std.SharedRenderedDataAllocator* self, SharedRenderedData* _Ptr, SharedRenderedData* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				CopySharedRenderedDataPtr((std.SharedRenderedDataPtr*)_Ptr, (std.SharedRenderedDataPtr*)_Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// Copies _Right into the existing element through CopySharedRenderedDataPtr and returns self
	/// for chaining.
	/// </summary>
	internal static unsafe SharedRenderedData* CopyElementAssign(SharedRenderedData* self, SharedRenderedData* _Right)
	{
		CopySharedRenderedDataPtr((std.SharedRenderedDataPtr*)self, (std.SharedRenderedDataPtr*)_Right);
		return self;
	}

	internal static unsafe std.SharedRenderedDataPtr* IdentityHandlePointer(std.SharedRenderedDataPtr* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Registers ShutdownHandler2 to run at process exit. Each call adds another registration.
	/// </summary>
	internal static unsafe void RegisterShutdownHandler2()
	{
		_atexit_m((delegate*<void>)&ShutdownHandler2);
	}

	/// <summary>
	/// moduleInitialized is set only after InitializeModuleCore returns, so it stays false if that
	/// call throws.
	/// </summary>
	internal static unsafe void ShutdownCleanup()
	{
		InitializeModuleCore();
		moduleInitialized = true;
	}

	internal static unsafe uint MapRegistryValueType(pcu.CPCRegistry* registry, pcu.CPCRegistry.ValueType type)
	{
		uint result = 0u;
		// Unlisted ValueType members fall through and return 0. Dword returns directly, but with
		// the same effect as break.
		switch (type)
		{
		case pcu.CPCRegistry.ValueType.String:
			result = 1u;
			break;
		case pcu.CPCRegistry.ValueType.Binary:
			result = 3u;
			break;
		case pcu.CPCRegistry.ValueType.Dword:
			return 4u;
		}
		return result;
	}

	/// <summary>
	/// Copies the list's first 8-byte field into the iterator and returns the iterator.
	/// </summary>
	internal static unsafe std.StringListUncheckedIterator* CopyNodeHandle(std.StringList* self, std.StringListUncheckedIterator* _Ptr)
	{
		*(long*)_Ptr = *(long*)self;
		return _Ptr;
	}

	internal static unsafe std.StringListUncheckedIterator* InitNodeHandle(std.StringListUncheckedIterator* self, std.StringListNode* _Pnode, std.StringListVal* _Plist)
	{
		*(std.StringListNode**)self = _Pnode;
		return self;
	}

	internal static unsafe std.StringListNode* GetNodeFromHandle(std.StringListUncheckedConstIterator* self)
	{
		return *(std.StringListNode**)self;
	}

	internal static unsafe ulong GetMaxNodeCount(std.StringList* self)
	{
		return 384307168202282325uL;
	}

	internal static unsafe ulong GetMaxListNodeCount(std.StringListNodeAllocatorWrap* self)
	{
		return 384307168202282325uL;
	}

	internal static unsafe ulong GetMaxMapNodeCount(std.StringListNodeAllocator* _Al)
	{
		return 384307168202282325uL;
	}

	internal static unsafe ulong GetMaxNodeCount(std.StringListNodeAllocator* self)
	{
		return 384307168202282325uL;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CharEquals(sbyte* _Left, sbyte* _Right)
	{
		return *_Left == *_Right;
	}

	internal static unsafe sbyte ToSignedChar(int* _Meta)
	{
		return (sbyte)(*_Meta);
	}

	/// <summary>
	/// Going through byte means a negative char such as -1 becomes 255, so a real byte never gives
	/// the -1 that GetEofValue returns.
	/// </summary>
	internal static unsafe int ToUnsignedChar(sbyte* _Ch)
	{
		return (byte)(*_Ch);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IntPointersEqual(int* _Left, int* _Right)
	{
		return *_Left == *_Right;
	}

	/// <summary>
	/// -1 is mapped to 0, and every other value passes through unchanged. For example, 65 stays 65.
	/// </summary>
	internal static unsafe int ConvertMetaToChar(int* _Meta)
	{
		int num = *_Meta;
		int result;
		if (num == -1)
		{
			result = 0;
		}
		else
		{
			result = num;
		}
		return result;
	}

	internal static int GetEofValue()
	{
		return -1;
	}

	/// <summary>
	/// Destroys only the _Sentry_base part of the sentry, reached by a pointer cast.
	/// </summary>
	internal static unsafe void DestroySentry(std.istream.sentry* self)
	{
		DestructSentryBase((std.istream._Sentry_base*)self);
	}

	internal static void ThrowLastWin32Error()
	{
		// Reads the thread's last Win32 error. A value that is 0 or negative as an int is passed
		// on as it is.
		uint error = GetLastError();
		uint num;
		if ((int)error <= 0)
		{
			num = error;
		}
		else
		{
			// Keeps the low 16 bits of the error and ORs in a fixed high part that sets the sign
			// bit. For example, error 5 becomes 2147942405, which is negative as an int, so
			// ThrowIfFailed sees a failure.
			num = ((error & 65535u) | 2147942400u);
		}
		ThrowIfFailed((int)num);
	}

	/// <summary>
	/// Registers StreamCleanupHandler to run at process exit, in the same way as the other Register
	/// methods.
	/// </summary>
	internal static unsafe void RegisterStreamCleanup()
	{
		_atexit_m((delegate*<void>)&StreamCleanupHandler);
	}

	/// <summary>
	/// Same sequence as ShutdownCleanup: core initialisation first, then the flag.
	/// </summary>
	internal static unsafe void StreamCleanupFlag()
	{
		InitializeModuleCore();
		moduleInitialized = true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadByte(sbyte* _Byte, _iobuf* _File)
	{
		// fgetc returns the byte as an unsigned value or -1 at end of file or on error, so only -1
		// leaves *_Byte unwritten.
		int num = fgetc(_File);
		bool result;
		if (num == -1)
		{
			result = false;
		}
		else
		{
			*_Byte = (sbyte)num;
			result = true;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool WriteByte(sbyte _Byte, _iobuf* _File)
	{
		// fputc returns -1 on failure, so any other result counts as success.
		return fputc(_Byte, _File) != -1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool UngetByte(sbyte* _Byte, _iobuf* _File)
	{
		// The byte cast stops a stored -1 char from reaching ungetc as -1, which would always
		// fail. ungetc receives 255 instead.
		return ungetc((byte)(*_Byte), _File) != -1;
	}

	internal static unsafe pcu.CPcuMutex* InitializeMutex(pcu.CPcuMutex* mutex)
	{
		// The mutex storage itself is used as the critical section, so it must be initialised here
		// before any locking.
		InitializeCriticalSection((_RTL_CRITICAL_SECTION*)mutex);
		return mutex;
	}
}
