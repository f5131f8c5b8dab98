/*
 * These are low-level helpers for hand-built native containers (int maps, lists, picture-control
 * item lists, parameter blocks and position vectors), together with module start-up and exit
 * registration and a few COM and math utilities. The Allocate methods return raw, unconstructed
 * storage after an overflow guard on count times element size. The guarded Assign and Copy methods
 * then construct an element in that storage, and the Destroy methods run TidyString or
 * DestructParameters on an element without freeing it. Iterator helpers treat the first 8 bytes of
 * an iterator or vector as an address, and read, copy, compare or advance that address. Many
 * methods only return an argument, return null, or have an empty body.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using pcu;
using std;
using _picconitem = pcu.CPCPicconDB._picconitem;

internal partial class Module1
{
	/// <summary>
	/// Returns raw storage for _Count IntMapNode elements of 48 bytes each, without constructing
	/// them; c is not read. The bound 384307168202282325 is the largest count whose byte size fits
	/// in a ulong: 384307168202282325 * 48 = 18446744073709551600, so one more element would wrap
	/// past ulong.MaxValue to a small size.
	/// </summary>
	internal unsafe static IntMapNode* AllocateNodeArray(IntMapNodeAllocator* c, ulong _Count)
	{
		void* p;
		// A zero count yields null without allocating and without calling ThrowBadAlloc. Callers must read
		// null here as an empty block, while null after ThrowBadAlloc means the request was refused.
		if (_Count == 0)
		{
			p = null;
		}
		else
		{
			// The bound test comes first, so the multiplication runs only for counts where it
			// cannot wrap. A null result from @new also leads to ThrowBadAlloc.
			if (384307168202282325 < _Count || (p = @new(_Count * 48uL)) == null)
			{
				ThrowBadAlloc();
				// This null return is reached only if ThrowBadAlloc returns instead of throwing.
				return null;
			}
		}
		return (IntMapNode*)p;
	}

	/// <summary>
	/// The body is empty and neither argument is read or written, so calling it initializes
	/// nothing.
	/// </summary>
	internal unsafe static void ConstructEmptyPair(StringIterator* c, StringIterator* A_0)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEqualToString(@string* _Left, sbyte* _Right)
	{
		// The result is true only when CompareString reports 0. Any other result from CompareString, of either sign,
		// gives false.
		if (CompareString(_Left, _Right) == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns its argument unchanged. The result aliases _Arg and no string data is copied.
	/// </summary>
	internal unsafe static @string* PassThroughStringFirst(@string* _Arg)
	{
		return _Arg;
	}

	internal unsafe static @string* PassThroughStringValue(@string* _Val)
	{
		return _Val;
	}

	internal unsafe static int* PassThroughIntFirst(int* _Arg)
	{
		return _Arg;
	}

	internal unsafe static IntMapPair* PassThroughIntMapPairArg(IntMapPair* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Exchanges the two bytes through a temporary. If both pointers refer to the same byte, that
	/// byte keeps its value.
	/// </summary>
	internal unsafe static void SwapSbytes(sbyte* _Left, sbyte* _Right)
	{
		sbyte b = *_Left;
		*_Left = *_Right;
		*_Right = b;
	}

	internal unsafe static IntMapPair* PassThroughIntMapPairValue(IntMapPair* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// The body is empty: _Ptr and the memory behind it are left untouched.
	/// </summary>
	internal unsafe static void ReleaseIntMapPairSlot(IntMapNodeAllocatorWrap* c, IntMapPair* _Ptr)
	{
	}

	internal unsafe static _pcuparameters* PassThroughParamsValue(_pcuparameters* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Copy-constructs h into the storage at _Ptr through CopyConstructParameters; c is not read. A
	/// null _Ptr skips the copy but still counts as success, so nothing is deleted in that case.
	/// </summary>
	internal unsafe static void CopyParametersChecked(ParametersAllocatorWrap* c, _pcuparameters* _Ptr, _pcuparameters* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, h);
			}
			// flag becomes true only when CopyConstructParameters returns normally.
			flag = true;
		}
		finally
		{
			// If CopyConstructParameters threw, the slot is handed to delete and the exception keeps propagating. Any
			// change here must keep the flag set after the copy, or a successful copy would be
			// deleted.
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	/// <summary>
	/// Same steps as CopyParametersChecked. h is copied into _Ptr when _Ptr is non-null, and _Ptr
	/// is passed to delete only when that copy throws.
	/// </summary>
	internal unsafe static void CopyParametersCheckedAlt(ParametersAllocatorWrap* c, _pcuparameters* _Ptr, _pcuparameters* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, h);
			}
			flag = true;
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
	/// Returns the slot pointer unchanged. The node it refers to is not copied.
	/// </summary>
	internal unsafe static PicconItemNode** PassThroughPicconItemNodeRef(PicconItemNode** _Val)
	{
		return _Val;
	}

	internal unsafe static void ReleasePicconItemNodeSlot(PicconItemNodeAllocatorWrap* c, PicconItemNode** _Ptr)
	{
	}

	internal unsafe static _picconitem* PassThroughPicconItemValue(_picconitem* _Val)
	{
		return _Val;
	}

	internal unsafe static _picconitem* PassThroughPicconItemPtr(_picconitem* _Val)
	{
		return _Val;
	}

	internal unsafe static IntListNode** PassThroughIntListNodeRef(IntListNode** _Val)
	{
		return _Val;
	}

	internal unsafe static void ReleaseIntListNodeSlot(IntListNodeAllocatorWrap* c, IntListNode** _Ptr)
	{
	}

	/// <summary>
	/// Reinterprets the pair's address as an int pointer without adding an offset, so the result
	/// reads the 4 bytes at the very start of the pair.
	/// </summary>
	internal unsafe static int* CastIntMapPairToInt(IntMapPair* _Val)
	{
		return (int*)_Val;
	}

	internal unsafe static IntMapNode** PassThroughIntMapNodeRef(IntMapNode** _Val)
	{
		return _Val;
	}

	internal unsafe static void ReleaseIntMapNodeSlot(IntMapNodeAllocatorWrap* c, IntMapNode** _Ptr)
	{
	}

	internal unsafe static StringListNode** PassThroughStringListNodeRef(StringListNode** _Val)
	{
		return _Val;
	}

	internal unsafe static void ReleaseStringListNodeSlot(StringListNodeAllocatorWrap* c, StringListNode** _Ptr)
	{
	}

	internal unsafe static int* PassThroughIntPtr(int* _Val)
	{
		return _Val;
	}

	internal unsafe static void ReleaseIntSlot(IntListNodeAllocatorWrap* c, int* _Ptr)
	{
	}

	/// <summary>
	/// Calls TidyString on the string at _Ptr with true and 0 and does not free _Ptr itself; c is
	/// not read.
	/// </summary>
	internal unsafe static void DestroyStringAt(StringListNodeAllocatorWrap* c, @string* _Ptr)
	{
		TidyString(_Ptr, true, 0uL);
	}

	/// <summary>
	/// This copies the 8-byte pointer held in h, not the object it points to. Both slots then refer
	/// to the same PicconItemNode.
	/// </summary>
	internal unsafe static void AssignPicconItemNodePointerGuarded(PicconItemNodeAllocatorWrap* c, PicconItemNode** _Ptr, PicconItemNode** h)
	{
		bool flag = false;
		try
		{
			// A null _Ptr skips the store but flag is still set, so the finally block never
			// reaches delete through this path.
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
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
	/// Stores the 8-byte node pointer from h into the slot at _Ptr, using the same guarded pattern
	/// as AssignPicconItemNodePointerGuarded. The node is shared between the two slots, not copied.
	/// </summary>
	internal unsafe static void AssignIntListNodePointerGuarded(IntListNodeAllocatorWrap* c, IntListNode** _Ptr, IntListNode** h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static _pcuparameters* AllocateParameters(ulong _Count, _pcuparameters* __unnamed001)
	{
		void* p;
		if (_Count == 0)
		{
			p = null;
		}
		else
		{
			if (35474507834056830 < _Count || (p = @new(_Count * 520uL)) == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (_pcuparameters*)p;
	}

	/// <summary>
	/// Guarded store of one StringListNode pointer from h into _Ptr; c is not read.
	/// </summary>
	internal unsafe static void AssignStringListNodePointerGuarded(StringListNodeAllocatorWrap* c, StringListNode** _Ptr, StringListNode** h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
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
	/// Guarded store of one IntMapNode pointer from h into _Ptr; c is not read.
	/// </summary>
	internal unsafe static void AssignIntMapNodePointerGuarded(IntMapNodeAllocatorWrap* c, IntMapNode** _Ptr, IntMapNode** h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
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
	/// Raw storage for 56-byte PicconItemNode elements. 329406144173384850 * 56 =
	/// 18446744073709551600, which is the largest multiple of 56 that fits in a ulong, so this is
	/// the overflow bound.
	/// </summary>
	internal unsafe static PicconItemNode* AllocatePicconItemNodeArray(ulong _Count, PicconItemNode* __unnamed001)
	{
		void* p;
		if (_Count == 0)
		{
			p = null;
		}
		else
		{
			if (329406144173384850 < _Count || (p = @new(_Count * 56uL)) == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (PicconItemNode*)p;
	}

	/// <summary>
	/// Raw storage for 24-byte IntListNode elements. 768614336404564650 * 24 =
	/// 18446744073709551600, the overflow bound; _Count 10 requests 240 bytes.
	/// </summary>
	internal unsafe static IntListNode* AllocateIntListNodeArray(ulong _Count, IntListNode* __unnamed001)
	{
		void* p;
		if (_Count == 0)
		{
			p = null;
		}
		else
		{
			if (768614336404564650 < _Count || (p = @new(_Count * 24uL)) == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (IntListNode*)p;
	}

	/// <summary>
	/// StringListNode elements are also 48 bytes, so this shares its bound and its zero-count rule
	/// with the IntMapNode allocators.
	/// </summary>
	internal unsafe static StringListNode* AllocateStringListNodeArray(ulong _Count, StringListNode* __unnamed001)
	{
		void* p;
		if (_Count == 0)
		{
			p = null;
		}
		else
		{
			if (384307168202282325 < _Count || (p = @new(_Count * 48uL)) == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (StringListNode*)p;
	}

	/// <summary>
	/// Same result as AllocateNodeArray, except that no allocator pointer is taken.
	/// </summary>
	internal unsafe static IntMapNode* AllocateIntMapNodeArray(ulong _Count, IntMapNode* __unnamed001)
	{
		void* p;
		if (_Count == 0)
		{
			p = null;
		}
		else
		{
			if (384307168202282325 < _Count || (p = @new(_Count * 48uL)) == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (IntMapNode*)p;
	}

	/// <summary>
	/// The body is empty: neither the map nor the _Nil argument is touched.
	/// </summary>
	internal unsafe static void ConstructNilSentinel(IntMap* c, _Nil A_0)
	{
	}

	/// <summary>
	/// Clears the iterator by viewing it as an IntMapUncheckedIterator for ClearIntMapIterator,
	/// then returns the same pointer so calls can chain. The cast requires IntMapIterator to begin
	/// with the layout ClearIntMapIterator works on.
	/// </summary>
	internal unsafe static IntMapIterator* ResetIntMapIterator(IntMapIterator* c)
	{
		ClearIntMapIterator((IntMapUncheckedIterator*)c);
		return c;
	}

	/// <summary>
	/// The iterator's first 8 bytes hold the node address, and that address is returned as is.
	/// </summary>
	internal unsafe static IntListNode* ReadIntListConstIteratorPointer(IntListConstIterator* c)
	{
		return (IntListNode*)(*(long*)c);
	}

	internal unsafe static ulong GetMaxCount(PicconItemList* c)
	{
		// This is the same limit AllocatePicconItemNodeArray enforces for 56-byte elements, and the two must
		// change together.
		return 329406144173384850uL;
	}

	internal unsafe static ulong GetMaxCount(IntList* c)
	{
		// This is the same limit AllocateIntListNodeArray enforces for 24-byte elements.
		return 768614336404564650uL;
	}

	/// <summary>
	/// Same clearing as ResetIntMapIterator, applied to the const iterator through the same cast.
	/// </summary>
	internal unsafe static IntMapConstIterator* ResetIntMapConstIterator(IntMapConstIterator* c)
	{
		ClearIntMapIterator((IntMapUncheckedIterator*)c);
		return c;
	}

	/// <summary>
	/// Returns the character address held in the iterator's first 8 bytes.
	/// </summary>
	internal unsafe static sbyte* ReadStringConstIteratorPointer(StringConstIterator* c)
	{
		return (sbyte*)(*(long*)c);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreStringIteratorsEqual(StringIterator* c, StringIterator* _Right)
	{
		// Only the first 8 bytes are compared, so two StringIterator values are equal when they hold the same
		// address. The text behind that address is never compared.
		return *(long*)c == *(long*)_Right;
	}

	/// <summary>
	/// c is not read. Every PicconItem count limit here returns 329406144173384850, so all of them
	/// must change together with AllocatePicconItemNodeArray.
	/// </summary>
	internal unsafe static ulong GetMaxCount(PicconItemNodeAllocatorWrap* c)
	{
		return 329406144173384850uL;
	}

	/// <summary>
	/// c is not read. Every IntList count limit here returns 768614336404564650, matching
	/// AllocateIntListNodeArray.
	/// </summary>
	internal unsafe static ulong GetMaxCount(IntListNodeAllocatorWrap* c)
	{
		return 768614336404564650uL;
	}

	/// <summary>
	/// Returns the character address held in the iterator's first 8 bytes; the text behind it is
	/// not read.
	/// </summary>
	internal unsafe static sbyte* ReadStringIteratorPointer(StringIterator* c)
	{
		return (sbyte*)(*(long*)c);
	}

	internal unsafe static ulong GetMaxCount(PicconItemNodeAllocator* _Al)
	{
		return 329406144173384850uL;
	}

	internal unsafe static ulong GetMaxCount(IntListNodeAllocator* _Al)
	{
		return 768614336404564650uL;
	}

	internal unsafe static ulong GetMaxCountFromAlloc(PicconItemNodeAllocator* c)
	{
		return 329406144173384850uL;
	}

	internal unsafe static ulong GetMaxCountFromAlloc(IntListNodeAllocator* c)
	{
		return 768614336404564650uL;
	}

	internal unsafe static int* PassThroughIntArg(int* _Arg)
	{
		return _Arg;
	}

	internal unsafe static CBitmap** PassThroughBitmapRef(CBitmap** _Arg)
	{
		return _Arg;
	}

	internal unsafe static _picconitem* PassThroughPicconItemArg(_picconitem* _Arg)
	{
		return _Arg;
	}

	internal unsafe static sbyte* PassThroughSbytePtr(sbyte* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The body is empty, so _Ptr is neither destroyed nor freed.
	/// </summary>
	internal unsafe static void ReleaseIntMapPairNode(IntMapNodeAllocator* _Al, IntMapPair* _Ptr)
	{
	}

	internal unsafe static _pcuparameters* PassThroughParamsArg(_pcuparameters* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copy-constructs c into _Ptr; _Al is not read. A throw from CopyConstructParameters sends
	/// _Ptr to delete, with _Ptr as both arguments, and the exception then continues.
	/// </summary>
	internal unsafe static void CopyParametersGuarded(ParametersAllocator* _Al, _pcuparameters* _Ptr, _pcuparameters* c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, c);
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static _pcuparameters* PassThroughParamsPtr(_pcuparameters* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same guarded copy as CopyParametersGuarded, with the same delete-on-throw rule.
	/// </summary>
	internal unsafe static void CopyParametersGuardedAlt(ParametersAllocator* _Al, _pcuparameters* _Ptr, _pcuparameters* c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, c);
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void ReleasePicconItemNode(PicconItemNodeAllocator* _Al, PicconItemNode** _Ptr)
	{
	}

	/// <summary>
	/// Ignores both string pointers and returns a default tag that holds no data.
	/// </summary>
	internal unsafe static _Nonscalar_ptr_iterator_tag MakeStringIteratorTag(@string* A_0, @string* A_1)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal unsafe static void ReleaseIntListNode(IntListNodeAllocator* _Al, IntListNode** _Ptr)
	{
	}

	internal unsafe static void ReleaseIntMapNode(IntMapNodeAllocator* _Al, IntMapNode** _Ptr)
	{
	}

	/// <summary>
	/// Forwards _First, _Last, _Dest and _Al to CopyConstructParametersRange, along with null and a
	/// default tag, and returns that call's result unchanged.
	/// </summary>
	internal unsafe static _pcuparameters* CopyParametersRange(_pcuparameters* _First, _pcuparameters* _Last, _pcuparameters* _Dest, ParametersAllocatorWrap* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(_Nonscalar_ptr_iterator_tag);
		return CopyConstructParametersRange(_First, _Last, _Dest, _Al, null, _Nonscalar_ptr_iterator_tag);
	}

	internal unsafe static void ReleaseStringListNode(StringListNodeAllocator* _Al, StringListNode** _Ptr)
	{
	}

	internal unsafe static void ReleaseIntNode(IntListNodeAllocator* _Al, int* _Ptr)
	{
	}

	internal unsafe static _Nonscalar_ptr_iterator_tag MakeParamsIteratorTag(_pcuparameters* A_0, _pcuparameters* A_1)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Calls TidyString with true and 0; the element's storage stays allocated and _Al is not read.
	/// </summary>
	internal unsafe static void DestroyStringNode(StringListNodeAllocator* _Al, @string* _Ptr)
	{
		TidyString(_Ptr, true, 0uL);
	}

	internal unsafe static PicconItemNode** PassThroughPicconItemNodeArg(PicconItemNode** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded 8-byte pointer store from c into _Ptr. Both slots then refer to the same
	/// PicconItemNode.
	/// </summary>
	internal unsafe static void AssignPicconItemNodeGuarded(PicconItemNodeAllocator* _Al, PicconItemNode** _Ptr, PicconItemNode** c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)c;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static IntListNode** PassThroughIntListNodeArg(IntListNode** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded pointer store for IntListNode slots; _Al is not read.
	/// </summary>
	internal unsafe static void AssignIntListNodeGuarded(IntListNodeAllocator* _Al, IntListNode** _Ptr, IntListNode** c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)c;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static StringListNode** PassThroughStringListNodeArg(StringListNode** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded pointer store for StringListNode slots; _Al is not read.
	/// </summary>
	internal unsafe static void AssignStringListNodeGuarded(StringListNodeAllocator* _Al, StringListNode** _Ptr, StringListNode** c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)c;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static IntMapNode** PassThroughIntMapNodeArg(IntMapNode** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded pointer store for IntMapNode slots; _Al is not read.
	/// </summary>
	internal unsafe static void AssignIntMapNodeGuarded(IntMapNodeAllocator* _Al, IntMapNode** _Ptr, IntMapNode** c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)c;
			}
			flag = true;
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
	/// This is the 48-byte element limit, shared with AllocateIntMapNodeArray and
	/// AllocateStringListNodeArray; c is not read.
	/// </summary>
	internal unsafe static ulong GetMaxCount(IntMap* c)
	{
		return 384307168202282325uL;
	}

	/// <summary>
	/// Copy-constructs _Val into _Ptr when _Ptr is non-null. Only a throw from that copy leads to
	/// delete.
	/// </summary>
	internal unsafe static void AssignParametersGuarded(ParametersAllocator* c, _pcuparameters* _Ptr, _pcuparameters* _Val)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, _Val);
			}
			flag = true;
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
	/// Copies the node address from c into h, so both iterators point at the same node. h is
	/// returned for chaining.
	/// </summary>
	internal unsafe static IntListConstIterator* CopyToConstIterator(IntListIterator* c, IntListConstIterator* h)
	{
		*(long*)h = *(long*)c;
		return h;
	}

	internal unsafe static ulong GetMaxCount(IntMapNodeAllocatorWrap* c)
	{
		return 384307168202282325uL;
	}

	internal unsafe static ulong GetMaxCount(IntMapNodeAllocator* _Al)
	{
		return 384307168202282325uL;
	}

	internal unsafe static ulong GetMaxCountFromAlloc(IntMapNodeAllocator* c)
	{
		return 384307168202282325uL;
	}

	/// <summary>
	/// This follows the same guard as the parameter copies, with CopyConstructPicconItem doing the copy. Only a throw
	/// from CopyConstructPicconItem leads to delete.
	/// </summary>
	internal unsafe static void AssignPicconItemGuarded(PicconItemNodeAllocatorWrap* c, _picconitem* _Ptr, _picconitem* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructPicconItem(_Ptr, h);
			}
			flag = true;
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
	/// Copies one int from h into _Ptr when _Ptr is non-null, using the same flag and finally guard
	/// as the pointer stores.
	/// </summary>
	internal unsafe static void AssignIntGuarded(IntListNodeAllocatorWrap* c, int* _Ptr, int* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*_Ptr = *h;
			}
			flag = true;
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
	/// Views the map as an IntMapBuy and lets BuyIntMapNode build the node from _Val; the _Nil
	/// argument is ignored. The cast requires IntMap to begin with the layout BuyIntMapNode reads.
	/// </summary>
	internal unsafe static IntMapNode* ConstructIntMapNode(IntMap* c, _Nil __unnamed000, IntMapPair* _Val)
	{
		return BuyIntMapNode((IntMapBuy*)c, _Val);
	}

	internal unsafe static IntMapIterator* PassThroughIntMapIteratorArg(IntMapIterator* _Arg)
	{
		return _Arg;
	}

	internal unsafe static bool* PassThroughBoolPtr(bool* _Arg)
	{
		return _Arg;
	}

	internal unsafe static IntMapIterator* PassThroughIntMapIteratorPtr(IntMapIterator* _Arg)
	{
		return _Arg;
	}

	internal unsafe static void ReleaseIntMapPairBlock(IntMapNodeAllocator* c, IntMapPair* _Ptr)
	{
	}

	internal unsafe static void CopyParametersGuardedSlot(ParametersAllocator* c, _pcuparameters* _Ptr, _pcuparameters* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, h);
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void ReleasePicconItemNodeBlock(PicconItemNodeAllocator* c, PicconItemNode** _Ptr)
	{
	}

	internal unsafe static void DestroyStringBlock(StringAllocatorWrap* c, @string* _Ptr)
	{
		TidyString(_Ptr, true, 0uL);
	}

	internal unsafe static void ReleaseIntListNodeBlock(IntListNodeAllocator* c, IntListNode** _Ptr)
	{
	}

	internal unsafe static void ReleaseIntMapNodeBlock(IntMapNodeAllocator* c, IntMapNode** _Ptr)
	{
	}

	internal unsafe static _pcuparameters* PassThroughParamsSrc(_pcuparameters* _Src)
	{
		return _Src;
	}

	internal unsafe static _pcuparameters* CopyParametersRangeAlt(_pcuparameters* _First, _pcuparameters* _Last, _pcuparameters* _Dest, ParametersAllocatorWrap* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(_Nonscalar_ptr_iterator_tag);
		return CopyConstructParametersRange(_First, _Last, _Dest, _Al, null, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Writes _Src's address into *_Dest and returns _Dest. The parameters are not copied, so
	/// *_Dest aliases _Src.
	/// </summary>
	internal unsafe static _pcuparameters** AssignParamsPointer(_pcuparameters** _Dest, _pcuparameters* _Src)
	{
		*(long*)_Dest = (long)_Src;
		return _Dest;
	}

	internal unsafe static void ReleaseStringListNodeBlock(StringListNodeAllocator* c, StringListNode** _Ptr)
	{
	}

	internal unsafe static void ReleaseIntBlock(IntListNodeAllocator* c, int* _Ptr)
	{
	}

	/// <summary>
	/// Runs DestructParameters on the element in place; c is not read and the storage is not freed.
	/// </summary>
	internal unsafe static void DestroyParameters(ParametersAllocatorWrap* c, _pcuparameters* _Ptr)
	{
		DestructParameters(_Ptr);
	}

	internal unsafe static void DestroyStringSlot(StringListNodeAllocator* c, @string* _Ptr)
	{
		TidyString(_Ptr, true, 0uL);
	}

	internal unsafe static void AssignPicconItemNodeBlockGuarded(PicconItemNodeAllocator* c, PicconItemNode** _Ptr, PicconItemNode** h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void AssignIntListNodeBlockGuarded(IntListNodeAllocator* c, IntListNode** _Ptr, IntListNode** h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void AssignStringListNodeBlockGuarded(StringListNodeAllocator* c, StringListNode** _Ptr, StringListNode** h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void AssignIntMapNodeBlockGuarded(IntMapNodeAllocator* c, IntMapNode** _Ptr, IntMapNode** h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*(long*)_Ptr = *(long*)h;
			}
			flag = true;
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
	/// TidyString always runs. Bit 0 of flags then decides whether the storage itself is deleted.
	/// </summary>
	internal unsafe static void* ReleaseStringAndReturn(@string* c, uint flags)
	{
		// Worked cases: flags 1 or 3 delete c after tidying it, while flags 0 or 2 only tidy it
		// and leave its storage to the caller.
		TidyString(c, true, 0uL);
		if ((flags & 1u) != 0)
		{
			delete(c);
		}
		return c;
	}

	/// <summary>
	/// Returns the address 16 bytes past the node held in the iterator, read as an int pointer.
	/// With 24-byte IntListNode elements, that int lies inside the node. A node at 0x1000 yields
	/// 0x1010.
	/// </summary>
	internal unsafe static int* GetIntListConstIteratorOffsetPointer(IntListConstIterator* c)
	{
		return (int*)(*(long*)c + 16L);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIntListConstIteratorNotEqual(IntListConstIterator* c, IntListConstIterator* _Right)
	{
		// This compares the stored addresses only. It is the exact negation of IsIntListConstIteratorEqual.
		if (*(long*)c != *(long*)_Right)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Equal only when both iterators hold the same node address; the int values in the nodes are
	/// not compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIntListConstIteratorEqual(IntListConstIterator* c, IntListConstIterator* _Right)
	{
		return *(long*)c == *(long*)_Right;
	}

	/// <summary>
	/// This overload copy-constructs a whole _picconitem through CopyConstructPicconItem, unlike
	/// the overload of the same name that stores a node pointer. _Al is not read.
	/// </summary>
	internal unsafe static void AssignPicconItemNodeGuarded(PicconItemNodeAllocator* _Al, _picconitem* _Ptr, _picconitem* c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructPicconItem(_Ptr, c);
			}
			flag = true;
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
	/// Copies one int from c into _Ptr under the guard; _Al is not read.
	/// </summary>
	internal unsafe static void AssignIntNodeGuarded(IntListNodeAllocator* _Al, int* _Ptr, int* c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*_Ptr = *c;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void DestroyString(StringAllocator* _Al, @string* _Ptr)
	{
		TidyString(_Ptr, true, 0uL);
	}

	/// <summary>
	/// Ignores its argument and always returns null.
	/// </summary>
	internal unsafe static _pcuparameters* GetNullParameters(_pcuparameters* A_0)
	{
		return null;
	}

	internal unsafe static void DestroyParameters(ParametersAllocator* _Al, _pcuparameters* _Ptr)
	{
		DestructParameters(_Ptr);
	}

	/// <summary>
	/// Frees the node with single-argument delete; c is not read. No destructor call is made here
	/// for the pair held in the node.
	/// </summary>
	internal unsafe static void DeleteIntMapNode(IntMapBuy* c, IntMapNode* _Pnode)
	{
		delete(_Pnode);
	}

	internal unsafe static void AssignPicconItemGuarded(PicconItemNodeAllocator* c, _picconitem* _Ptr, _picconitem* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructPicconItem(_Ptr, h);
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void AssignIntGuarded(IntListNodeAllocator* c, int* _Ptr, int* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				*_Ptr = *h;
			}
			flag = true;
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
	/// Calls TidyString on the string in place; c is not read and _Ptr is not freed.
	/// </summary>
	internal unsafe static void DestroyStringSlot(StringAllocator* c, @string* _Ptr)
	{
		TidyString(_Ptr, true, 0uL);
	}

	internal unsafe static void AssignParametersGuarded(ParametersAllocatorWrap* c, _pcuparameters* _Ptr, _pcuparameters* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, h);
			}
			flag = true;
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
	/// DestructParameters runs on the element in place. The storage is not freed here.
	/// </summary>
	internal unsafe static void DestroyParametersSlot(ParametersAllocator* c, _pcuparameters* _Ptr)
	{
		DestructParameters(_Ptr);
	}

	internal unsafe static _pcuparameters* PassThroughParamsAlt(_pcuparameters* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same guarded copy as CopyParametersGuarded: copy c into _Ptr, and delete _Ptr only if the
	/// copy throws.
	/// </summary>
	internal unsafe static void CopyParametersGuardedC(ParametersAllocator* _Al, _pcuparameters* _Ptr, _pcuparameters* c)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, c);
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static void AssignParametersChecked(ParametersAllocator* c, _pcuparameters* _Ptr, _pcuparameters* h)
	{
		bool flag = false;
		try
		{
			if (_Ptr != null)
			{
				CopyConstructParameters(_Ptr, h);
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				delete(_Ptr, _Ptr);
			}
		}
	}

	internal unsafe static int* PassThroughIntAlt(int* _Arg)
	{
		return _Arg;
	}

	internal unsafe static CBitmap** PassThroughBitmapAlt(CBitmap** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Stores _Value through an int view, which keeps all 32 bits. For example, 4294967295 is
	/// stored as the int -1 and reads back as 4294967295 through the uint pointer.
	/// </summary>
	internal unsafe static void StoreUintCounter(uint* _Counter, uint _Value)
	{
		*(int*)_Counter = (int)_Value;
	}

	/// <summary>
	/// Ignores both arguments and always returns null.
	/// </summary>
	internal unsafe static void* GetNullTypeInfo(_Ref_count_base* c, type_info* A_0)
	{
		return null;
	}

	internal unsafe static void NoOpPointerPair(void* A_0, void* A_1)
	{
	}

	/// <summary>
	/// ExitHandler2 is registered with the managed exit list, so it runs at module exit in reverse order of
	/// registration.
	/// </summary>
	internal unsafe static void RegisterExitHandler2()
	{
		_atexit_m((delegate*<void>)(&ExitHandler2));
	}

	/// <summary>
	/// moduleInitialized is set only after InitializeModuleCore returns. If InitializeModuleCore throws, the flag stays false.
	/// </summary>
	internal unsafe static void InitializeAndFlag()
	{
		InitializeModuleCore();
		moduleInitialized = true;
	}

	internal unsafe static byte* ReadSharedBytesPointer(SharedBytes* c)
	{
		return (byte*)(*(long*)c);
	}

	internal unsafe static byte* ReadBytePointer(BytePtr* c)
	{
		return (byte*)(*(long*)c);
	}

	internal unsafe static void SwapRefCountPointers(_Ref_count_base** _Left, _Ref_count_base** _Right)
	{
		_Ref_count_base* value = (_Ref_count_base*)(*(long*)_Left);
		*(long*)_Left = *(long*)_Right;
		*(long*)_Right = (long)value;
	}

	internal unsafe static void SwapBytePointers(byte** _Left, byte** _Right)
	{
		byte* value = (byte*)(*(long*)_Left);
		*(long*)_Left = *(long*)_Right;
		*(long*)_Right = (long)value;
	}

	internal unsafe static _Ref_count_base** PassThroughRefCountArg(_Ref_count_base** _Arg)
	{
		return _Arg;
	}

	internal unsafe static byte** PassThroughBytePtrArg(byte** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same registration as RegisterExitHandler2, but with ExitHandlerAlt as the handler.
	/// </summary>
	internal unsafe static void RegisterExitHandlerAlt()
	{
		_atexit_m((delegate*<void>)(&ExitHandlerAlt));
	}

	/// <summary>
	/// Nothing here checks moduleInitialized first, so each call runs InitializeModuleCore again
	/// and then sets the flag.
	/// </summary>
	internal unsafe static void InitializeAndFlagAlt()
	{
		InitializeModuleCore();
		moduleInitialized = true;
	}

	/// <summary>
	/// Only a negative HRESULT reaches _com_issue_error. Success codes, including positive ones
	/// such as S_FALSE (1), return silently.
	/// </summary>
	internal static void ThrowIfFailed2(int hr)
	{
		if (hr < 0)
		{
			_com_issue_error(hr);
		}
	}

	[SpecialName]
	internal unsafe static _variant_t* AssignVariant(_variant_t* c, _variant_t* varSrc)
	{
		// VariantInit first puts the destination into the VT_EMPTY state. VariantCopy clears its
		// destination before copying, so this step keeps it from clearing whatever bytes c held
		// before.
		VariantInit((tagVARIANT*)c);
		int num = VariantCopy((tagVARIANT*)c, (tagVARIANT*)varSrc);
		// A negative result from VariantCopy goes to _com_issue_error, and c is returned only on
		// success.
		if (num < 0)
		{
			_com_issue_error(num);
		}
		return c;
	}

	/// <summary>
	/// Stores the raw interface pointer in the manager's first 8 bytes. No reference-counting call
	/// is made here.
	/// </summary>
	internal unsafe static void SetPictureControlPointer(CPicConLUTManager* c, INikonImageAdjustment_PictureControl* pPic)
	{
		*(long*)c = (long)pPic;
	}

	/// <summary>
	/// Forwards param unchanged to SetCurrentCurve on the same manager.
	/// </summary>
	internal unsafe static void ApplyLutParameters(CPicConLUTManager* c, _lutparameters* param)
	{
		SetCurrentCurve(c, param);
	}

	/// <summary>
	/// Copies the vector's first 8-byte field into h. GetPositionAt uses that same field as the
	/// base of the element array, so h points at element 0.
	/// </summary>
	internal unsafe static PositionVectorConstIterator* GetBeginConstIterator(PositionVector* c, PositionVectorConstIterator* h)
	{
		*(long*)h = *(long*)c;
		return h;
	}

	/// <summary>
	/// Elements are 16 bytes apart, so _Pos 3 gives base + 48. No range check is made, so _Pos must
	/// lie within the vector's elements.
	/// </summary>
	internal unsafe static _position* GetPositionAt(PositionVector* c, ulong _Pos)
	{
		return (_position*)(*(long*)c + (long)(_Pos * 16uL));
	}

	internal unsafe static _position* ReadPositionVectorIteratorPointer(PositionVectorIterator* c)
	{
		return (_position*)(*(long*)c);
	}

	/// <summary>
	/// Moves the iterator by one 16-byte _position. This matches the stride in GetPositionAt, so
	/// after n steps from the begin iterator it points at GetPositionAt(c, n).
	/// </summary>
	internal unsafe static PositionVectorIterator* AdvancePositionVectorIterator(PositionVectorIterator* c)
	{
		*(long*)c = *(long*)c + 16;
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsPositionVectorIteratorNotEqual(PositionVectorIterator* c, PositionVectorIterator* _Right)
	{
		if (*(long*)c != *(long*)_Right)
		{
			return true;
		}
		return false;
	}

	internal unsafe static void ReleasePositionRange(PositionVector* c, _position* A_0, _position* A_1)
	{
	}

	internal unsafe static _position* ReadPositionVectorIteratorPosition(PositionVectorIterator* c)
	{
		return (_position*)(*(long*)c);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsPositionVectorIteratorEqual(PositionVectorIterator* c, PositionVectorIterator* _Right)
	{
		return *(long*)c == *(long*)_Right;
	}

	/// <summary>
	/// Only _Parg is stored; _Pvector is not read.
	/// </summary>
	internal unsafe static PositionVectorConstIterator* InitializeIterator(PositionVectorConstIterator* c, _position* _Parg, _Container_base0* _Pvector)
	{
		*(long*)c = (long)_Parg;
		return c;
	}

	internal unsafe static _position* PassThroughPositionArg(_position* _Val)
	{
		return _Val;
	}

	internal unsafe static void NoOpPositionVectorIteratorAssign(PositionVectorIterator* c, PositionVectorIterator* A_0)
	{
	}

	/// <summary>
	/// Returns whatever QueryCurvesAdjustment returns for pImage, including null if that call
	/// returns null.
	/// </summary>
	internal unsafe static INikonImageAdjustment_Curves* GetCurvesInterface(INikonImage* pImage)
	{
		return QueryCurvesAdjustment(pImage);
	}

	internal unsafe static _position* PassThroughPositionPtr(_position* _Val)
	{
		return _Val;
	}

	internal unsafe static _position* PassThroughPositionAlt(_position* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Forwards to CopyConstructPositionRangeTyped with null and a default tag, and returns that
	/// call's result.
	/// </summary>
	internal unsafe static _position* CopyPositionRange(_position* _First, _position* _Last, _position* _Dest, PositionAllocatorWrap* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(_Nonscalar_ptr_iterator_tag);
		return CopyConstructPositionRangeTyped(_First, _Last, _Dest, _Al, null, _Nonscalar_ptr_iterator_tag);
	}

	internal unsafe static _position* CopyPositionRangeAlt(_position* _First, _position* _Last, _position* _Dest, PositionAllocatorWrap* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(_Nonscalar_ptr_iterator_tag);
		return CopyConstructPositionRangeTyped(_First, _Last, _Dest, _Al, null, _Nonscalar_ptr_iterator_tag);
	}

	internal unsafe static _position* GetNullPosition(_position* A_0)
	{
		return null;
	}

	internal unsafe static _position* PassThroughPositionOther(_position* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Adds ShutdownHandler to the same exit list that _atexit_m uses for the other registered
	/// handlers.
	/// </summary>
	internal unsafe static void RegisterShutdownHandler()
	{
		_atexit_m((delegate*<void>)(&ShutdownHandler));
	}

	/// <summary>
	/// As with InitializeAndFlagAlt, moduleInitialized is not checked first, so a repeat call runs
	/// InitializeModuleCore again.
	/// </summary>
	internal unsafe static void InitializeOnceFlag()
	{
		InitializeModuleCore();
		moduleInitialized = true;
	}

	/// <summary>
	/// Rounds away from zero by taking the ceiling of the absolute value and restoring the sign.
	/// For example, -2.3 becomes 2.3, then 3, then -3, and 2.3 becomes 3.
	/// </summary>
	internal static double CeilingMagnitude(double inValue)
	{
		// -0.0 and NaN both fail this test. Math.Ceiling then returns them unchanged, so they pass
		// through as they are.
		bool flag = 0.0 > inValue;
		if (flag)
		{
			inValue *= -1.0;
		}
		double num = Math.Ceiling(inValue);
		if (flag)
		{
			num *= -1.0;
		}
		return num;
	}
}
