/*
 * Supplies the low-level helpers that Module1's container and allocator code calls for filter
 * items, toning items, positions, parameter records, strings, the piccon, int and string lists and
 * the int map. Most iterators here are a single pointer kept in their first word. Init and
 * Construct helpers write a node or element address into that word, Copy helpers copy a
 * container's first word into it, equality tests compare the words, and value accessors add a
 * fixed byte offset to the node address. Allocation goes through @new, with an early null return
 * for a zero count and an element-count ceiling, and blocks are released with delete whatever
 * count is passed. A few helpers read bit fields of piccon ids or map piccon ids to fixed codes.
 */
using System.Runtime.InteropServices;

partial class Module1
{
	/// <summary>
	/// The default tag carries no data; it only selects the overload of CopyConstructFilterItemRange that handles non-scalar
	/// records.
	/// </summary>
	internal static unsafe pcu._filteriteminfo* CopyFilterItems(pcu._filteriteminfo* first, pcu._filteriteminfo* last, pcu._filteriteminfo* dest, std.FilterInfoAllocatorWrap* allocator)
	{
		std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
		// The value CopyConstructFilterItemRange returns for the range [first, last) written at
		// dest is handed straight back, so callers see exactly what that overload produced.
		return CopyConstructFilterItemRange(first, last, dest, allocator, tag);
	}

	/// <summary>
	/// Writes source into the slot at dest and returns dest, the slot's address, rather than the
	/// stored value, so a caller can keep writing through the same slot.
	/// </summary>
	internal static unsafe pcu._filteriteminfo** StoreFilterItemPointer(pcu._filteriteminfo** dest, pcu._filteriteminfo* source)
	{
		*dest = source;
		return dest;
	}

	/// <summary>
	/// Returns its argument unchanged; no address arithmetic, dereference or copy happens, so a
	/// null source comes back as null.
	/// </summary>
	internal static unsafe pcu._toningiteminfo* ToningItemIdentity(pcu._toningiteminfo* source)
	{
		return source;
	}

	/// <summary>
	/// Mirrors CopyFilterItems for toning records: a default nonscalar tag selects the
	/// CopyConstructToningItemRange overload, and that call's result is returned as is.
	/// </summary>
	internal static unsafe pcu._toningiteminfo* CopyToningItems(pcu._toningiteminfo* first, pcu._toningiteminfo* last, pcu._toningiteminfo* dest, std.ToningInfoAllocatorWrap* allocator)
	{
		std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
		return CopyConstructToningItemRange(first, last, dest, allocator, tag);
	}

	/// <summary>
	/// Same slot-store pattern as StoreFilterItemPointer: *dest takes source and the slot address
	/// comes back, not the pointer written into it.
	/// </summary>
	internal static unsafe pcu._toningiteminfo** StoreToningItemPointer(pcu._toningiteminfo** dest, pcu._toningiteminfo* source)
	{
		*dest = source;
		return dest;
	}

	internal static unsafe pcu._position* PositionIdentity(pcu._position* source)
	{
		return source;
	}

	/// <summary>
	/// Mirrors CopyFilterItems for position records, so all three record kinds reach their
	/// range-copy overload through the same default tag.
	/// </summary>
	internal static unsafe pcu._position* CopyPositions(pcu._position* first, pcu._position* last, pcu._position* dest, std.PositionAllocatorWrap* allocator)
	{
		std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
		return CopyConstructPositionRange(first, last, dest, allocator, tag);
	}

	/// <summary>
	/// Same slot-store pattern as the filter and toning variants; dest must point at writable
	/// storage because it is written without a null check.
	/// </summary>
	internal static unsafe pcu._position** StorePositionPointer(pcu._position** dest, pcu._position* source)
	{
		*dest = source;
		return dest;
	}

	/// <summary>
	/// Copies only the pointer held in *value into *target, not the characters it points to, so
	/// both slots then share one buffer. A null target does nothing and leaves value unread, and
	/// the allocator is never consulted.
	/// </summary>
	internal static unsafe void ConstructStringPointer(std.CharAllocator* allocator, sbyte** target, sbyte** value)
	{
		if (target != null)
		{
			*target = *value;
		}
	}

	/// <summary>
	/// Has an empty body: target keeps whatever pointer it held and nothing is released, so
	/// clearing the slot is left to the caller.
	/// </summary>
	internal static unsafe void ResetStringPointer(std.CharAllocator* allocator, sbyte** target)
	{
	}

	internal static unsafe void DestroyPosition(std.PositionAllocatorWrap* allocator, pcu._position* target)
	{
	}

	/// <summary>
	/// Treats the iterator's first word as the element pointer and returns it; the result is only
	/// meaningful while an element address has been stored in that word.
	/// </summary>
	internal static unsafe pcu._filteriteminfo* ReadFilterItemPointer(std.FilterItemVectorIterator* holder)
	{
		return *(pcu._filteriteminfo**)holder;
	}

	/// <summary>
	/// Same first-word read as ReadFilterItemPointer, typed for toning-item iterators.
	/// </summary>
	internal static unsafe pcu._toningiteminfo* ReadToningItemPointer(std.ToningItemVectorIterator* holder)
	{
		return *(pcu._toningiteminfo**)holder;
	}

	internal static unsafe pcu._position* ReadPositionPointer(std.PositionVectorIterator* holder)
	{
		return *(pcu._position**)holder;
	}

	/// <summary>
	/// Ignores both range ends and returns a default nonscalar tag, the same tag the Copy helpers
	/// build for themselves, so the result never depends on the arguments.
	/// </summary>
	internal static unsafe std._Nonscalar_ptr_iterator_tag FilterItemIteratorTag(pcu._filteriteminfo* first, pcu._filteriteminfo* last)
	{
		return default(std._Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe std._Nonscalar_ptr_iterator_tag ToningItemIteratorTag(pcu._toningiteminfo* first, pcu._toningiteminfo* last)
	{
		return default(std._Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe std._Nonscalar_ptr_iterator_tag PositionIteratorTag2(pcu._position* first, pcu._position* last)
	{
		return default(std._Nonscalar_ptr_iterator_tag);
	}

	internal static unsafe void DeallocatePosition(std.PositionAllocator* allocator, pcu._position* target)
	{
	}

	/// <summary>
	/// A null target skips CopyConstructFilterItem entirely, so value is not read either.
	/// </summary>
	internal static unsafe void ConstructFilterItem(std.FilterInfoAllocatorWrap* allocator, pcu._filteriteminfo* target, pcu._filteriteminfo* value)
	{
		// Same guard pattern as ConstructStringPointer, but the whole record is copied by
		// CopyConstructFilterItem instead of one pointer.
		if (target != null)
		{
			CopyConstructFilterItem(target, value);
		}
	}

	/// <summary>
	/// A null target skips CopyConstructToningItem entirely, so value is not read either.
	/// </summary>
	internal static unsafe void ConstructToningItem(std.ToningInfoAllocatorWrap* allocator, pcu._toningiteminfo* target, pcu._toningiteminfo* value)
	{
		if (target != null)
		{
			CopyConstructToningItem(target, value);
		}
	}

	internal static unsafe void DestroyPositionAt(std.PositionAllocator* allocator, pcu._position* target)
	{
	}

	internal static unsafe pcu._filteriteminfo* FilterItemAddress(pcu._filteriteminfo* item)
	{
		return item;
	}

	/// <summary>
	/// Same null guard and copy as ConstructFilterItem, but taking the unwrapped
	/// FilterInfoAllocator; the allocator is not touched.
	/// </summary>
	internal static unsafe void ConstructFilterItemAt(std.FilterInfoAllocator* allocator, pcu._filteriteminfo* target, pcu._filteriteminfo* value)
	{
		if (target != null)
		{
			CopyConstructFilterItem(target, value);
		}
	}

	internal static unsafe pcu._toningiteminfo* ToningItemAddress(pcu._toningiteminfo* item)
	{
		return item;
	}

	internal static unsafe void ConstructToningItemAt(std.ToningInfoAllocator* allocator, pcu._toningiteminfo* target, pcu._toningiteminfo* value)
	{
		if (target != null)
		{
			CopyConstructToningItem(target, value);
		}
	}

	internal static unsafe pcu._position* PositionPointer(pcu._position* item)
	{
		return item;
	}

	/// <summary>
	/// Performs the same null-guarded CopyConstructFilterItem as ConstructFilterItemAt; nothing
	/// already in target is destroyed or released first, so target is treated as raw storage.
	/// </summary>
	internal static unsafe void AssignFilterItem(std.FilterInfoAllocator* allocator, pcu._filteriteminfo* target, pcu._filteriteminfo* value)
	{
		if (target != null)
		{
			CopyConstructFilterItem(target, value);
		}
	}

	/// <summary>
	/// Toning counterpart of AssignFilterItem: a null target skips the copy and value goes unread.
	/// </summary>
	internal static unsafe void AssignToningItem(std.ToningInfoAllocator* allocator, pcu._toningiteminfo* target, pcu._toningiteminfo* value)
	{
		if (target != null)
		{
			CopyConstructToningItem(target, value);
		}
	}

	internal static unsafe std._Container_base0* NullContainerBase(std._Iterator_base0* iterator)
	{
		// Returns null whatever iterator is passed, so no caller can reach a container through it
		// and each caller must accept null.
		return null;
	}

	internal static unsafe int GetObject(void* hObject, int count, void* buffer)
	{
		// Forwards to the Win32 GDI call GetObjectW with the arguments in the same order; count is
		// the size of buffer in bytes and the return value is passed back unchanged.
		return GetObjectW(hObject, count, buffer);
	}

	internal static unsafe CObject* ObjectIdentity(CObject* obj)
	{
		return obj;
	}

	internal static unsafe void ResetObject(CObject* obj)
	{
	}

	internal static unsafe void SerializeObject(CObject* obj, CArchive* archive)
	{
	}

	internal static unsafe void FreeMemory(void* memory)
	{
		// Pairs with AllocateMemory: blocks obtained there through @new are released here through
		// delete.
		delete(memory);
	}

	internal static unsafe void* AllocateMemory(ulong size)
	{
		// The size goes to @new unchanged, so a size of 0 is passed through as is rather than
		// handled here.
		return @new(size);
	}

	internal static unsafe void FinalizeObject(CObject* obj)
	{
	}

	internal static unsafe void DumpObject(CObject* obj, CDumpContext* context)
	{
	}

	/// <summary>
	/// ExitHandler is registered to run when the process exits.
	/// </summary>
	internal static unsafe void RegisterExitHandler()
	{
		// Takes the static address of ExitHandler as an unmanaged function pointer, so _atexit_m
		// receives a plain function address and no delegate object has to stay alive.
		_atexit_m((delegate*<void>)&ExitHandler);
	}

	/// <summary>
	/// InitializeModuleCore runs before moduleInitialized is set, so moduleInitialized being true means InitializeModuleCore has already returned.
	/// </summary>
	internal static unsafe void InitializeRuntime()
	{
		InitializeModuleCore();
		moduleInitialized = true;
	}

	/// <summary>
	/// DestructParameters always runs on the record before any memory is freed. Bit 0 of flags decides whether the
	/// block itself is deleted; other bits are ignored.
	/// </summary>
	internal static unsafe void* ReleaseParameters(pcu._pcuparameters* parameters, uint flags)
	{
		DestructParameters(parameters);
		// Example: flags 3 has bit 0 set, so the block is deleted after destruction; flags 2
		// leaves bit 0 clear, so the record is only destructed in place and its memory stays with
		// the caller.
		if ((flags & 1u) != 0u)
		{
			delete(parameters);
		}
		// parameters is returned whether or not it was deleted; when bit 0 was set the returned
		// address refers to freed memory and may only be compared, not read.
		return parameters;
	}

	internal static unsafe int FindPicconItem(pcu.CPCPicconDB* db, int ver, int baseID, std.@string* key)
	{
		// Reinterprets db itself as the PicconItemList handed to FindPicconIdByName, so the lookup
		// relies on the item list sitting at offset 0 of CPCPicconDB.
		return FindPicconIdByName(db, ver, baseID, key, (std.PicconItemList*)db);
	}

	internal static unsafe int PicconTypeCode(pcu.CPCPicconDB* db, int key)
	{
		// Only bit 25 is tested: key 0x02000005 gives 2 and 0x01000000 gives -1. A key such as
		// 0x03000000 also gives 2 here, because other bits are not examined.
		if ((key & 0x02000000) == 0)
		{
			return -1;
		}
		return 2;
	}

	internal static unsafe int PicconKindFromId(pcu.CPCPicconDB* db, int id)
	{
		// Masks bits 24 to 27 and ignores the lower 24 bits: id 0x01000123 gives 1, 0x02FFFFFF
		// gives 2, and 0x03000000 matches no case and gives -1.
		switch (id & 0x0F000000)
		{
			case 0:
				return 0;
			case 0x01000000:
				return 1;
			case 0x02000000:
				return 2;
			default:
				return -1;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSpecialPiconBase(pcu.CPCPicconDB* db, int baseID)
	{
		// Only the exact values 10 and 11 return true; db is not read.
		return baseID == 10 || baseID == 11;
	}

	internal static unsafe int MapPicconToCode(pcu.CPCPicconDB* db, int piconId)
	{
		// code starts at 1 so any unlisted id keeps it: piconId 3 yields 962, while 9, 1 or a
		// negative id fall through every case and yield 1, the same as id 2.
		int code = 1;
		switch (piconId)
		{
			case 2:
				code = 1;
				break;
			case 3:
				code = 962;
				break;
			case 4:
				code = 195;
				break;
			case 5:
				code = 1613;
				break;
			case 6:
				code = 20;
				break;
			case 7:
				code = 981;
				break;
			case 8:
				code = 214;
				break;
			case 10:
				code = 1158;
				break;
			case 11:
				code = 1223;
				break;
			case 12:
				code = 654;
				break;
		}
		return code;
	}

	internal static unsafe std.@string* MoveAssignString(std.@string* target, std.@string* source)
	{
		// On self-assignment neither TidyString nor AssignMovedString is called, so the string is returned untouched.
		if (target != source)
		{
			TidyString(target, true, 0ul);
			AssignMovedString(target, source);
		}
		return target;
	}

	internal static unsafe std.@string* AppendString(std.@string* target, std.@string* source)
	{
		// Passes offset 0 and ulong.MaxValue as the range over source; AppendToString's result is
		// returned as given.
		return AppendToString(target, source, 0ul, ulong.MaxValue);
	}

	internal static unsafe std.@string* AppendChar(std.@string* target, sbyte ch)
	{
		// Uses the count-and-character overload with a count of 1, so exactly one copy of ch goes
		// to AppendToString.
		return AppendToString(target, 1ul, ch);
	}

	internal static unsafe std.@string* AssignStringCopy(std.@string* target, std.@string* source)
	{
		// Makes the same AppendToString call as AppendString with the same arguments; nothing in
		// target is cleared beforehand.
		return AppendToString(target, source, 0ul, ulong.MaxValue);
	}

	internal static unsafe std.PicconItemConstIterator* CopyIterator(std.PicconItemList* source, std.PicconItemConstIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.PicconItemUncheckedIterator* CopyIterator(std.PicconItemList* source, std.PicconItemUncheckedIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.IntListIterator* CopyCursor(std.IntList* source, std.IntListIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe IntMapInsertResult* InsertNodeValue(std.IntMap* tree, IntMapInsertResult* result, IntMapPair* value)
	{
		// IntMapInsert fills result, with false and Nil always passed as fixed arguments; result
		// is returned so the call can be chained.
		IntMapInsert(tree, result, false, value, Nil);
		return result;
	}

	internal static unsafe std.IntMapIterator* CopyNodeIterator(std.IntMap* source, std.IntMapIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe void ClearStringVector(StringVector* list)
	{
		// Delegates all teardown to DestroyStringVector; the vector's own storage is not freed
		// here.
		DestroyStringVector(list);
	}

	internal static unsafe std.StringVectorIterator* CopyListIterator(StringVector* source, std.StringVectorIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.@string* ReadIteratorTarget(std.StringVectorIterator* iterator)
	{
		// The iterator's first word is the current string's address and is returned without any
		// bounds check.
		return *(std.@string**)iterator;
	}

	internal static unsafe std.StringVectorIterator* AdvanceIterator(std.StringVectorIterator* iterator)
	{
		*(byte**)iterator += 32;
		return iterator;
	}

	internal static unsafe std.StringVectorIterator* AdvanceIteratorBy(std.StringVectorIterator* iterator, long offset)
	{
		*(byte**)iterator += offset * 32L;
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VectorIteratorNotEqual(std.StringVectorConstIterator* left, std.StringVectorConstIterator* right)
	{
		// Compares only the stored element addresses, so two iterators from different vectors are
		// equal only if they happen to hold the same address.
		return *(void**)left != *(void**)right;
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemAddress(std.PicconItemConstIterator* iterator)
	{
		// The stored _picconitem begins 16 bytes past the node address, so a node at 0x1000 yields
		// an item at 0x1010; the node must be a real element node, not the list's head.
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemAtNode(std.PicconItemConstIterator* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(std.PicconItemUncheckedIterator* left, std.PicconItemUncheckedIterator* right)
	{
		// Equality is identity of node addresses; the item contents are never compared.
		return *(void**)left == *(void**)right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEqual(std.PicconItemUncheckedIterator* left, std.PicconItemUncheckedIterator* right)
	{
		return *(void**)left != *(void**)right;
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemFromNode(std.PicconItemIterator* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	internal static unsafe IntMapPair* NodeValueAddress(std.IntMapIterator* iterator)
	{
		// Int map nodes hold their key/value pair 32 bytes past the node start, twice the piccon
		// list's 16-byte offset.
		return (IntMapPair*)(*(byte**)iterator + 32);
	}

	internal static unsafe std.IntMapIterator* AdvanceNodeIterator(std.IntMapIterator* iterator)
	{
		// Casts to the unchecked iterator type so one AdvanceIntMapIterator serves this and
		// AdvanceTreeIterator alike; the same iterator pointer comes back, now moved.
		AdvanceIntMapIterator((std.IntMapUncheckedIterator*)iterator);
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NodeIteratorEquals(std.IntMapConstIterator* left, std.IntMapConstIterator* right)
	{
		return *(void**)left == *(void**)right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NodeIteratorNotEqual(std.IntMapConstIterator* left, std.IntMapConstIterator* right)
	{
		return *(void**)left != *(void**)right;
	}

	internal static unsafe std.StringListIterator* CopyStringListIterator(std.StringList* source, std.StringListIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.@string* StringListValueAddress(std.StringListIterator* iterator)
	{
		// String list nodes keep their string 16 bytes in, the same offset the piccon list uses
		// for its items.
		return (std.@string*)(*(byte**)iterator + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool StringListIteratorNotEqual(std.StringListConstIterator* left, std.StringListConstIterator* right)
	{
		return *(void**)left != *(void**)right;
	}

	internal static unsafe ATL.xm* ClearComPointer(ATL.xm* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe IStream* ReadStreamPointer(ATL.CComPtrIStream* holder)
	{
		// Returns the raw IStream pointer without AddRef; the holder still owns that reference.
		return *(IStream**)holder;
	}

	internal static unsafe IStream** StreamPointerAddress(ATL.CComPtrIStream* holder)
	{
		// Returns the holder's own address reinterpreted as the pointer slot, so an out-parameter
		// call can write a new interface pointer straight into it.
		return (IStream**)holder;
	}

	internal static unsafe ATL.xn* ClearComPointerN(ATL.xn* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe IPicture** PicturePointerAddress(ATL.CComPtrIPicture* holder)
	{
		return (IPicture**)holder;
	}

	internal static unsafe ATL.NoAddRefReleaseIPicture* ReadPicturePointer(ATL.CComPtrIPicture* holder)
	{
		// Same first-word read as ReadStreamPointer, retyped so the caller sees an interface view
		// without AddRef or Release.
		return *(ATL.NoAddRefReleaseIPicture**)holder;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CursorEquals(std.IntListIterator* left, std.IntListIterator* right)
	{
		return *(void**)left == *(void**)right;
	}

	internal static unsafe void ReleaseBlock(std.yc* holder)
	{
		// Deletes the block addressed by the holder's first word; that word still holds the freed
		// address afterwards, so the same holder must not be released twice.
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.IntListBuy* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.IntMapCompAlloc* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.yf* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.IntMapBuy* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.PicconItemUncheckedConstIterator* CopyIteratorTo(std.PicconItemList* source, std.PicconItemUncheckedConstIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe void ClearPicconItemList(std.PicconItemList* iterator)
	{
		// Delegates to DestroyPicconItemList; despite the parameter name, a list, not an iterator,
		// is expected.
		DestroyPicconItemList(iterator);
	}

	internal static unsafe std.yj* GetSelf(std.yj* self)
	{
		return self;
	}

	internal static unsafe void ReleaseBlock(std.PicconItemListAlloc* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.PicconItemNode** NodePointerAddress(std.PicconItemNode* node)
	{
		// Reinterprets the node address as a pointer to its first pointer-sized field; no memory
		// is read.
		return (std.PicconItemNode**)node;
	}

	internal static unsafe std.IntListUncheckedIterator* CopyCursorTo(std.IntList* source, std.IntListUncheckedIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe void ClearIntList(std.IntList* cursor)
	{
		DestroyIntList(cursor);
	}

	internal static unsafe std.yn* SelfAddress(std.yn* self)
	{
		return self;
	}

	internal static unsafe void ReleaseBlock(std.IntListAlloc* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.IntListNode** NodeBlockAddress(std.IntListNode* node)
	{
		return (std.IntListNode**)node;
	}

	internal static unsafe std.IntMapIterator* LookupNodeByKey(std.IntMap* tree, std.IntMapIterator* result, int* keyValue)
	{
		*(void**)result = IntMapLowerBound(tree, keyValue);
		return result;
	}

	internal static unsafe std.IntMapNode** HeadNodePointer(std.IntMap* tree)
	{
		// Follows the map's first word and returns the head node's own address typed as a
		// node-pointer slot.
		return *(std.IntMapNode***)tree;
	}

	internal static unsafe std.IntMapNode** SentinelPointer(std.IntMap* tree)
	{
		// Points 16 bytes past the head node, at its third pointer-sized field, typed as a
		// node-pointer slot.
		return (std.IntMapNode**)(*(byte**)tree + 16);
	}

	internal static unsafe std.IntMapNode** SizePointer(std.IntMap* tree)
	{
		// Points 8 bytes past the head node, at its second pointer-sized field; it is typed as a
		// node-pointer slot like its neighbours.
		return (std.IntMapNode**)(*(byte**)tree + 8);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LessThanInt(std.IntLess* comparer, int* left, int* right)
	{
		// Strict less-than on the pointed-to ints, so equal keys give false in both orders: 5 and
		// 5 compare false both ways, while 3 and 5 compare true.
		return *left < *right;
	}

	internal static unsafe std.IntLess* ConvertNode(std.IntMapCompAlloc* source, std.IntLess* result)
	{
		// Ignores source and returns result untouched; no comparer state is built or copied.
		return result;
	}

	internal static unsafe std.ys* SelfReference(std.ys* self)
	{
		return self;
	}

	internal static unsafe void ReleaseBlock(std.IntMapAlloc* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.IntMapNodeAllocatorWrap* ReturnPointer(std.IntMapAlloc* source, std.IntMapNodeAllocatorWrap* result)
	{
		return result;
	}

	internal static unsafe void FreeNodeArray(std.IntMapNodeAllocatorWrap* allocator, std.IntMapNode* block, ulong count)
	{
		// The whole block is deleted in one call whatever count is; the allocator is not
		// consulted.
		delete(block);
	}

	internal static unsafe std.IntMapNode** NodePointerCast(std.IntMapNode* node)
	{
		return (std.IntMapNode**)node;
	}

	internal static unsafe std.StringAllocator* SelfReference(std.StringAllocator* self)
	{
		return self;
	}

	internal static unsafe std.StringVectorIterator* ConstructIteratorFromString(std.StringVectorIterator* iterator, std.@string* target, std._Container_base0* container)
	{
		*(std.@string**)iterator = target;
		return iterator;
	}

	internal static unsafe std.@string* ReadVectorPointer(std.StringVectorConstIterator* iterator)
	{
		return *(std.@string**)iterator;
	}

	internal static unsafe std.StringVectorConstIterator* AdvanceVectorIterator(std.StringVectorConstIterator* iterator)
	{
		*(byte**)iterator += 32;
		return iterator;
	}

	internal static unsafe std.StringVectorConstIterator* AdvanceVectorIteratorBy(std.StringVectorConstIterator* iterator, long offset)
	{
		*(byte**)iterator += offset * 32L;
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VectorIteratorEquals(std.StringVectorConstIterator* left, std.StringVectorConstIterator* right)
	{
		return *(void**)left == *(void**)right;
	}

	internal static unsafe std.PicconItemConstIterator* InitPicconIterator(std.PicconItemConstIterator* iterator, std.PicconItemNode* node, std.PicconItemListVal* list)
	{
		*(std.PicconItemNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.PicconItemUncheckedIterator* InitIterator(std.PicconItemUncheckedIterator* iterator, std.PicconItemNode* node, std.PicconItemListVal* list)
	{
		*(std.PicconItemNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.PicconItemIterator* CopyIteratorToPicconItemIterator(std.PicconItemUncheckedIterator* source, std.PicconItemIterator* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* IteratorItemAddress(std.PicconItemUncheckedIterator* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemOfNode(std.PicconItemIterator* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	internal static unsafe void NoOpParameters(ParametersVector* allocator, pcu._pcuparameters* first, pcu._pcuparameters* last)
	{
	}

	internal static unsafe std.ParametersAllocatorWrap* ReturnAllocator(std.ParametersVectorAlloc* source, std.ParametersAllocatorWrap* result)
	{
		return result;
	}

	internal static unsafe std.IntMapIterator* InitNodeIterator(std.IntMapIterator* iterator, std.IntMapNode* node, std.IntMapVal* tree)
	{
		*(std.IntMapNode**)iterator = node;
		return iterator;
	}

	internal static unsafe IntMapPair* NodeSentinelAddress(std.IntMapIterator* iterator)
	{
		// Uses the same +32 node offset as NodeValueAddress, so both methods return the same
		// address for the same iterator.
		return (IntMapPair*)(*(byte**)iterator + 32);
	}

	internal static unsafe std.IntMapConstIterator* AdvanceTreeIterator(std.IntMapConstIterator* iterator)
	{
		AdvanceIntMapIterator((std.IntMapUncheckedIterator*)iterator);
		return iterator;
	}

	internal static unsafe std.IntMapNode* ReadTreeNodePointer(std.IntMapUncheckedIterator* iterator)
	{
		return *(std.IntMapNode**)iterator;
	}

	internal static unsafe void ClearStringList(std.StringList* tree)
	{
		DestroyStringList(tree);
	}

	internal static unsafe void ReleaseBlock(std.StringListAlloc* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.StringListNode** StringListNodeBlockAddress(std.StringListNode* node)
	{
		return (std.StringListNode**)node;
	}

	internal static unsafe std.StringListIterator* InitStringListIterator(std.StringListIterator* iterator, std.StringListNode* node, std.StringListVal* tree)
	{
		*(std.StringListNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.@string* StringListValueOfNode(std.StringListConstIterator* iterator)
	{
		return (std.@string*)(*(byte**)iterator + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool StringListIteratorEquals(std.StringListConstIterator* left, std.StringListConstIterator* right)
	{
		return *(void**)left == *(void**)right;
	}

	internal static unsafe ATL.CComPtrIStream* ClearStreamPointer(ATL.CComPtrIStream* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe ATL.CComPtrIPicture* ClearPicturePointer(ATL.CComPtrIPicture* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe std.IntListIterator* InitCursor(std.IntListIterator* cursor, std.IntListNode* node, std.IntListVal* list)
	{
		*(std.IntListNode**)cursor = node;
		return cursor;
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemIdentity(pcu.CPCPicconDB._picconitem* value)
	{
		return value;
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemPointer(pcu.CPCPicconDB._picconitem* value)
	{
		return value;
	}

	internal static unsafe IntMapPair* ValueIdentity(IntMapPair* value)
	{
		return value;
	}

	internal static unsafe void ReleaseNodeBlock(std.PicconItemListAlloc* allocator, std.PicconItemNode* node)
	{
		delete(node);
	}

	internal static unsafe std.PicconItemNodeAllocatorWrap* ReturnNodeAllocator(std.PicconItemListAlloc* source, std.PicconItemNodeAllocatorWrap* result)
	{
		return result;
	}

	internal static unsafe void FreeNodeBlock(std.PicconItemNodeAllocatorWrap* allocator, std.PicconItemNode* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe void ReleaseNodeBlock(std.IntListAlloc* allocator, std.IntListNode* node)
	{
		delete(node);
	}

	internal static unsafe int* IntPointerCast(std.IntMap* tree, IntMapPair* value)
	{
		// Reinterprets the pair's address as an int pointer, so the key is expected to be the
		// pair's first field; tree is not read.
		return (int*)value;
	}

	internal static unsafe void ReleaseNodeArrayBlock(std.IntMapAlloc* allocator, std.IntMapNode* node)
	{
		delete(node);
	}

	internal static unsafe std.IntMapNodeAllocatorWrap* ReturnVectorAllocator(std.IntMapNodeAllocatorWrap* self)
	{
		return self;
	}

	internal static unsafe void FreeNodeArrayBlock(std.IntMapNodeAllocator* allocator, std.IntMapNode* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe std.StringAllocatorWrap* ReturnStringAllocator(std.StringVectorAlloc* source, std.StringAllocatorWrap* result)
	{
		return result;
	}

	internal static unsafe void FreeStringBlock(std.StringAllocatorWrap* allocator, std.@string* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe std.StringVectorConstIterator* ConstructVectorIterator(std.StringVectorConstIterator* iterator, std.@string* target, std._Container_base0* container)
	{
		*(std.@string**)iterator = target;
		return iterator;
	}

	internal static unsafe void NoOpVectorAssign(std.StringVectorConstIterator* target, std.StringVectorConstIterator* source)
	{
	}

	internal static unsafe std.PicconItemIterator* InitPicconNode(std.PicconItemIterator* iterator, std.PicconItemNode* node, std.PicconItemListVal* list)
	{
		*(std.PicconItemNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.PicconItemNode* PicconNodeTarget(std.PicconItemIterator* iterator)
	{
		return *(std.PicconItemNode**)iterator;
	}

	internal static unsafe ulong MaxAllocationCount(ParametersVector* allocator)
	{
		// Fixed ceiling on the element count: 35474507834056830 times 520 is 18446744073709551600,
		// the largest multiple of 520 not above ulong.MaxValue, so the byte size computed by the
		// parameter allocators cannot wrap.
		return 35474507834056830ul;
	}

	internal static unsafe std.ParametersAllocatorWrap* ReturnAllocatorRef(std.ParametersAllocatorWrap* self)
	{
		return self;
	}

	internal static unsafe std.IntMapConstIterator* InitTreeNodeIterator(std.IntMapConstIterator* iterator, std.IntMapNode* node, std.IntMapVal* tree)
	{
		*(std.IntMapNode**)iterator = node;
		return iterator;
	}

	internal static unsafe IntMapPair* TreeSentinelAddress(std.IntMapConstIterator* iterator)
	{
		return (IntMapPair*)(*(byte**)iterator + 32);
	}

	internal static unsafe void ReleaseNodeBlock(std.StringListAlloc* allocator, std.StringListNode* node)
	{
		delete(node);
	}

	internal static unsafe std.StringListConstIterator* InitStringListValueIterator(std.StringListConstIterator* iterator, std.StringListNode* node, std.StringListVal* tree)
	{
		*(std.StringListNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.IntListConstIterator* InitListNode(std.IntListConstIterator* iterator, std.IntListNode* node, std.IntListVal* list)
	{
		*(std.IntListNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.StringConstIterator* ConstructStringFromPointer(std.StringConstIterator* iterator, sbyte* target, std._Container_base0* container)
	{
		*(sbyte**)iterator = target;
		return iterator;
	}

	internal static unsafe std.PicconItemUncheckedConstIterator* InitNodeHandle(std.PicconItemUncheckedConstIterator* iterator, std.PicconItemNode* node, std.PicconItemListVal* list)
	{
		*(std.PicconItemNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.IntListUncheckedIterator* InitCursorNode(std.IntListUncheckedIterator* iterator, std.IntListNode* node, std.IntListVal* list)
	{
		*(std.IntListNode**)iterator = node;
		return iterator;
	}

	/// <summary>
	/// Both null arguments are passed through to BuyPicconItemNode as given.
	/// </summary>
	internal static unsafe std.PicconItemNode* AllocateNodes(std.PicconItemListAlloc* list)
	{
		// Whatever BuyPicconItemNode returns is passed back unchanged, with no null check here.
		return BuyPicconItemNode(list, null, null);
	}

	internal static unsafe std.PicconItemNodeAllocatorWrap* ReturnNodeAllocatorRef(std.PicconItemNodeAllocatorWrap* self)
	{
		return self;
	}

	internal static unsafe void FreeNodeBlock(std.PicconItemNodeAllocator* allocator, std.PicconItemNode* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe void ReleaseNodeBlock(std.IntListBuy* allocator, std.IntListNode* node)
	{
		delete(node);
	}

	/// <summary>
	/// Both null arguments are passed through to BuyIntListNode as given.
	/// </summary>
	internal static unsafe std.IntListNode* AllocateNodes(std.IntListAlloc* list)
	{
		return BuyIntListNode(list, null, null);
	}

	internal static unsafe std.IntListNodeAllocatorWrap* ReturnNodeAllocator(std.IntListAlloc* source, std.IntListNodeAllocatorWrap* result)
	{
		return result;
	}

	internal static unsafe void FreeNodeBlock(std.IntListNodeAllocatorWrap* allocator, std.IntListNode* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe std.IntMapNodeAllocator* ReturnArrayAllocator(std.IntMapNodeAllocator* self)
	{
		return self;
	}

	internal static unsafe void FreeStringArrayBlock(std.StringAllocator* allocator, std.@string* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe std.StringAllocatorWrap* ReturnStringAllocatorRef(std.StringAllocatorWrap* self)
	{
		return self;
	}

	internal static unsafe std.ParametersAllocator* ReturnParameterAllocator(std.ParametersAllocator* self)
	{
		return self;
	}

	/// <summary>
	/// Returns null for a zero count without calling ThrowBadAlloc, so a null result here does not by itself
	/// mean allocation failed.
	/// </summary>
	internal static unsafe pcu._pcuparameters* AllocateParameters(std.ParametersAllocatorWrap* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// The ceiling keeps count * 520 within a ulong; a count of 35474507834056831 skips @new
		// entirely and goes straight to ThrowBadAlloc.
		if (count <= 35474507834056830ul)
		{
			// Example: count 4 requests 2080 bytes as one contiguous block of four records.
			block = @new(count * 520ul);
		}
		if (block == null)
		{
			// ThrowBadAlloc runs on both an over-limit count and a failed @new, and null is returned
			// afterwards.
			ThrowBadAlloc();
			return null;
		}
		return (pcu._pcuparameters*)block;
	}

	internal static unsafe void FreeParameters(std.ParametersAllocatorWrap* allocator, pcu._pcuparameters* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe ulong MaxParameterCount(std.ParametersAllocatorWrap* allocator)
	{
		return 35474507834056830ul;
	}

	internal static unsafe std.IntMapUncheckedIterator* InitTreeRoot(std.IntMapUncheckedIterator* iterator, std.IntMapNode* node, std.IntMapVal* tree)
	{
		*(std.IntMapNode**)iterator = node;
		return iterator;
	}

	/// <summary>
	/// Both null arguments are passed through to BuyStringListNode as given.
	/// </summary>
	internal static unsafe std.StringListNode* AllocateNodes(std.StringListAlloc* tree)
	{
		return BuyStringListNode(tree, null, null);
	}

	internal static unsafe std.StringListNodeAllocatorWrap* ReturnNodeAllocator(std.StringListAlloc* source, std.StringListNodeAllocatorWrap* result)
	{
		return result;
	}

	internal static unsafe void FreeNodeBlock(std.StringListNodeAllocatorWrap* allocator, std.StringListNode* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe std.StringListUncheckedConstIterator* InitStringListHead(std.StringListUncheckedConstIterator* iterator, std.StringListNode* node, std.StringListVal* tree)
	{
		*(std.StringListNode**)iterator = node;
		return iterator;
	}

	internal static unsafe std.StringIterator* ConstructStringFromBuffer(std.StringIterator* iterator, sbyte* target, std._Container_base0* container)
	{
		*(sbyte**)iterator = target;
		return iterator;
	}

	internal static unsafe std.PicconItemNodeAllocator* ReturnNodeAllocator(std.PicconItemNodeAllocator* self)
	{
		return self;
	}

	internal static unsafe std.IntListNodeAllocatorWrap* ReturnNodeAllocatorRef(std.IntListNodeAllocatorWrap* self)
	{
		return self;
	}

	internal static unsafe void FreeNodeBlock(std.IntListNodeAllocator* allocator, std.IntListNode* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe void FreeParameterBlock(std.ParametersAllocator* allocator, pcu._pcuparameters* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe pcu._pcuparameters* AllocateParameterBlock(std.ParametersAllocator* allocator, ulong count)
	{
		// Same logic as AllocateParameters, reached through the unwrapped ParametersAllocator; a
		// zero count again returns null without ThrowBadAlloc.
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		if (count <= 35474507834056830ul)
		{
			block = @new(count * 520ul);
		}
		if (block == null)
		{
			// ThrowBadAlloc covers both the over-limit count and a failed @new; null is returned
			// after it.
			ThrowBadAlloc();
			return null;
		}
		return (pcu._pcuparameters*)block;
	}

	internal static unsafe ulong MaxParameterBlockCount(std.ParametersAllocator* allocator)
	{
		return 35474507834056830ul;
	}

	internal static unsafe std.StringListNodeAllocatorWrap* ReturnNodeAllocatorRef(std.StringListNodeAllocatorWrap* self)
	{
		return self;
	}

	internal static unsafe void FreeNodeBlock(std.StringListNodeAllocator* allocator, std.StringListNode* block, ulong count)
	{
		delete(block);
	}

	internal static unsafe std.PicconItemNode* AllocateNodeArray(std.PicconItemNodeAllocatorWrap* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// 329406144173384850 times 56 is 18446744073709551600, so the 56-bytes-per-node product
		// stays within a ulong; count 3 asks for 168 bytes.
		if (count <= 329406144173384850ul)
		{
			block = @new(count * 56ul);
		}
		if (block == null)
		{
			ThrowBadAlloc();
			return null;
		}
		return (std.PicconItemNode*)block;
	}

	internal static unsafe std.IntListNode* AllocatePairArray(std.IntListNodeAllocatorWrap* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// 768614336404564650 times 24 is 18446744073709551600, which keeps the product in range;
		// count 10 asks for 240 bytes.
		if (count <= 768614336404564650ul)
		{
			block = @new(count * 24ul);
		}
		if (block == null)
		{
			ThrowBadAlloc();
			return null;
		}
		return (std.IntListNode*)block;
	}

	internal static unsafe std.IntListNodeAllocator* ReturnPairAllocator(std.IntListNodeAllocator* self)
	{
		return self;
	}

	internal static unsafe ulong MaxParameterBlockCountAlt(std.ParametersAllocator* allocator)
	{
		// Returns the same ceiling as MaxParameterBlockCount and MaxParameterCount, so all three
		// report one limit.
		return 35474507834056830ul;
	}

	internal static unsafe std.StringListNode* AllocateNodeArray(std.StringListNodeAllocatorWrap* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// 384307168202282325 times 48 is 18446744073709551600; count 2 asks for 96 bytes, and a
		// zero count returns null without ThrowBadAlloc.
		if (count <= 384307168202282325ul)
		{
			block = @new(count * 48ul);
		}
		if (block == null)
		{
			ThrowBadAlloc();
			return null;
		}
		return (std.StringListNode*)block;
	}

	internal static unsafe std.StringListNodeAllocator* ReturnNodeAllocatorRef(std.StringListNodeAllocator* self)
	{
		return self;
	}

	internal static unsafe std.PicconItemNode* AllocateNodeArray(std.PicconItemNodeAllocator* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		if (count <= 329406144173384850ul)
		{
			// Same 56-byte node size and ceiling as the wrapped overload, so both allocate
			// identical blocks for the same count.
			block = @new(count * 56ul);
		}
		if (block == null)
		{
			ThrowBadAlloc();
			return null;
		}
		return (std.PicconItemNode*)block;
	}

	internal static unsafe std.IntListNode* AllocatePairArray(std.IntListNodeAllocator* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		if (count <= 768614336404564650ul)
		{
			block = @new(count * 24ul);
		}
		if (block == null)
		{
			ThrowBadAlloc();
			return null;
		}
		return (std.IntListNode*)block;
	}

	internal static unsafe std.IntMapNode* AllocateTreeArray(std.IntMapNodeAllocatorWrap* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// Int map nodes share the 48-byte size and ceiling of string list nodes, so count 5 asks
		// for 240 bytes here too.
		if (count <= 384307168202282325ul)
		{
			block = @new(count * 48ul);
		}
		if (block == null)
		{
			ThrowBadAlloc();
			return null;
		}
		return (std.IntMapNode*)block;
	}

	internal static unsafe std.StringListNode* AllocateNodeArray(std.StringListNodeAllocator* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		if (count <= 384307168202282325ul)
		{
			block = @new(count * 48ul);
		}
		if (block == null)
		{
			ThrowBadAlloc();
			return null;
		}
		return (std.StringListNode*)block;
	}

	internal static unsafe long PointerDifference(std.StringIterator* left, std.StringIterator* right)
	{
		// Subtracts the raw char pointers; since each element is one sbyte, the byte difference
		// equals the element distance, so 0x2010 minus 0x2004 gives 12, and reversing the
		// arguments gives -12.
		return *(long*)left - *(long*)right;
	}
}
