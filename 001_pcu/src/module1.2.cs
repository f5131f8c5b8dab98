using System.Runtime.InteropServices;

partial class Module1
{
	/// <summary>
	/// The default tag carries no data; it only selects the overload of gvo that handles non-scalar
	/// records.
	/// </summary>
	internal static unsafe pcu._filteriteminfo* CopyFilterItems(pcu._filteriteminfo* first, pcu._filteriteminfo* last, pcu._filteriteminfo* dest, std.jz* allocator)
	{
		std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
		return gvo(first, last, dest, allocator, tag);
	}

	internal static unsafe pcu._filteriteminfo** StoreFilterItemPointer(pcu._filteriteminfo** dest, pcu._filteriteminfo* source)
	{
		*dest = source;
		return dest;
	}

	internal static unsafe pcu._toningiteminfo* ToningItemIdentity(pcu._toningiteminfo* source)
	{
		return source;
	}

	internal static unsafe pcu._toningiteminfo* CopyToningItems(pcu._toningiteminfo* first, pcu._toningiteminfo* last, pcu._toningiteminfo* dest, std.ke* allocator)
	{
		std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
		return gvp(first, last, dest, allocator, tag);
	}

	internal static unsafe pcu._toningiteminfo** StoreToningItemPointer(pcu._toningiteminfo** dest, pcu._toningiteminfo* source)
	{
		*dest = source;
		return dest;
	}

	internal static unsafe pcu._position* PositionIdentity(pcu._position* source)
	{
		return source;
	}

	internal static unsafe pcu._position* CopyPositions(pcu._position* first, pcu._position* last, pcu._position* dest, std.kj* allocator)
	{
		std._Nonscalar_ptr_iterator_tag tag = default(std._Nonscalar_ptr_iterator_tag);
		return gvq(first, last, dest, allocator, tag);
	}

	internal static unsafe pcu._position** StorePositionPointer(pcu._position** dest, pcu._position* source)
	{
		*dest = source;
		return dest;
	}

	/// <summary>
	/// A null target means nothing is written and value is not read.
	/// </summary>
	internal static unsafe void ConstructStringPointer(std.jh* allocator, sbyte** target, sbyte** value)
	{
		if (target != null)
		{
			*target = *value;
		}
	}

	internal static unsafe void ResetStringPointer(std.jh* allocator, sbyte** target)
	{
	}

	internal static unsafe void DestroyPosition(std.kj* allocator, pcu._position* target)
	{
	}

	internal static unsafe pcu._filteriteminfo* ReadFilterItemPointer(std.de* holder)
	{
		return *(pcu._filteriteminfo**)holder;
	}

	internal static unsafe pcu._toningiteminfo* ReadToningItemPointer(std.df* holder)
	{
		return *(pcu._toningiteminfo**)holder;
	}

	internal static unsafe pcu._position* ReadPositionPointer(std.dg* holder)
	{
		return *(pcu._position**)holder;
	}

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

	internal static unsafe void DeallocatePosition(std.kh* allocator, pcu._position* target)
	{
	}

	/// <summary>
	/// A null target skips gwv entirely, so value is not read either.
	/// </summary>
	internal static unsafe void ConstructFilterItem(std.jz* allocator, pcu._filteriteminfo* target, pcu._filteriteminfo* value)
	{
		if (target != null)
		{
			gwv(target, value);
		}
	}

	/// <summary>
	/// A null target skips gww entirely, so value is not read either.
	/// </summary>
	internal static unsafe void ConstructToningItem(std.ke* allocator, pcu._toningiteminfo* target, pcu._toningiteminfo* value)
	{
		if (target != null)
		{
			gww(target, value);
		}
	}

	internal static unsafe void DestroyPositionAt(std.kh* allocator, pcu._position* target)
	{
	}

	internal static unsafe pcu._filteriteminfo* FilterItemAddress(pcu._filteriteminfo* item)
	{
		return item;
	}

	internal static unsafe void ConstructFilterItemAt(std.jx* allocator, pcu._filteriteminfo* target, pcu._filteriteminfo* value)
	{
		if (target != null)
		{
			gwv(target, value);
		}
	}

	internal static unsafe pcu._toningiteminfo* ToningItemAddress(pcu._toningiteminfo* item)
	{
		return item;
	}

	internal static unsafe void ConstructToningItemAt(std.kc* allocator, pcu._toningiteminfo* target, pcu._toningiteminfo* value)
	{
		if (target != null)
		{
			gww(target, value);
		}
	}

	internal static unsafe pcu._position* PositionPointer(pcu._position* item)
	{
		return item;
	}

	internal static unsafe void AssignFilterItem(std.jx* allocator, pcu._filteriteminfo* target, pcu._filteriteminfo* value)
	{
		if (target != null)
		{
			gwv(target, value);
		}
	}

	internal static unsafe void AssignToningItem(std.kc* allocator, pcu._toningiteminfo* target, pcu._toningiteminfo* value)
	{
		if (target != null)
		{
			gww(target, value);
		}
	}

	internal static unsafe std._Container_base0* NullContainerBase(std._Iterator_base0* iterator)
	{
		return null;
	}

	/// <summary>
	/// Passes straight through to GDI GetObjectW, which returns the number of bytes written, or 0
	/// on failure.
	/// </summary>
	internal static unsafe int GetObject(void* hObject, int count, void* buffer)
	{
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
		delete(memory);
	}

	internal static unsafe void* AllocateMemory(ulong size)
	{
		return @new(size);
	}

	internal static unsafe void FinalizeObject(CObject* obj)
	{
	}

	internal static unsafe void DumpObject(CObject* obj, CDumpContext* context)
	{
	}

	/// <summary>
	/// gyq is registered to run when the process exits.
	/// </summary>
	internal static unsafe void RegisterExitHandler()
	{
		_atexit_m((delegate*<void>)&gyq);
	}

	/// <summary>
	/// gih runs before axn is set, so axn being true means gih has already returned.
	/// </summary>
	internal static unsafe void InitializeRuntime()
	{
		gih();
		axn = true;
	}

	/// <summary>
	/// gjj always runs on the record before any memory is freed. Bit 0 of flags decides whether the
	/// block itself is deleted; other bits are ignored.
	/// </summary>
	internal static unsafe void* ReleaseParameters(pcu._pcuparameters* parameters, uint flags)
	{
		gjj(parameters);
		if ((flags & 1u) != 0u)
		{
			delete((void*)parameters);
		}
		// The pointer is returned even after it was deleted, so when bit 0 was set the caller may
		// only compare it, never dereference it.
		return (void*)parameters;
	}

	/// <summary>
	/// db is passed twice: once as itself and once with its start read as the item container.
	/// </summary>
	internal static unsafe int FindPicconItem(pcu.CPCPicconDB* db, int ver, int baseID, std.ef* key)
	{
		return ham(db, ver, baseID, key, (std.xk*)db);
	}

	/// <summary>
	/// Only bit 0x02000000 is tested, so any key with that bit gives 2 whatever else is set; for
	/// example 0x03000000 gives 2 here but -1 from PicconKindFromId.
	/// </summary>
	internal static unsafe int PicconTypeCode(pcu.CPCPicconDB* db, int key)
	{
		if ((key & 0x02000000) == 0)
		{
			return -1;
		}
		return 2;
	}

	/// <summary>
	/// The kind is the 4-bit field in bits 24 to 27; the low 24 bits are ignored. Example:
	/// 0x01000005 gives 1, 0x04000000 gives -1.
	/// </summary>
	internal static unsafe int PicconKindFromId(pcu.CPCPicconDB* db, int id)
	{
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
		// Only base IDs 10 and 11 count; both also have their own entries in MapPicconToCode.
		return baseID == 10 || baseID == 11;
	}

	/// <summary>
	/// Any id without a case, such as 0, 1 or 9, keeps the starting value 1, which is the same
	/// result as id 2.
	/// </summary>
	internal static unsafe int MapPicconToCode(pcu.CPCPicconDB* db, int piconId)
	{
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

	internal static unsafe std.ef* AssignString(std.ef* target, std.ef* source)
	{
		// On self-assignment neither gni nor hdx is called, so the string is returned untouched.
		if (target != source)
		{
			gni(target, true, 0ul);
			hdx(target, source);
		}
		return target;
	}

	internal static unsafe std.ef* AppendString(std.ef* target, std.ef* source)
	{
		return hbf(target, source, 0ul, ulong.MaxValue);
	}

	internal static unsafe std.ef* AppendChar(std.ef* target, sbyte ch)
	{
		return hbf(target, 1ul, ch);
	}

	internal static unsafe std.ef* AssignStringCopy(std.ef* target, std.ef* source)
	{
		return hbf(target, source, 0ul, ulong.MaxValue);
	}

	internal static unsafe std.xo* CopyIterator(std.xk* source, std.xo* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.xa* CopyIterator(std.xk* source, std.xa* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.xc* CopyCursor(std.xp* source, std.xc* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe Block16J* InsertNodeValue(std.xq* tree, Block16J* result, Block16I* value)
	{
		hlh(tree, result, false, value, ciy);
		return result;
	}

	internal static unsafe std.xt* CopyNodeIterator(std.xq* source, std.xt* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe void ClearNodeList(Block24F* list)
	{
		hfq(list);
	}

	internal static unsafe std.xu* CopyListIterator(Block24F* source, std.xu* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.ef* ReadIteratorTarget(std.xu* iterator)
	{
		return *(std.ef**)iterator;
	}

	/// <summary>
	/// Each element is 32 bytes, so the stored pointer moves by 32 per step.
	/// </summary>
	internal static unsafe std.xu* AdvanceIterator(std.xu* iterator)
	{
		*(byte**)iterator += 32;
		return iterator;
	}

	internal static unsafe std.xu* AdvanceIteratorBy(std.xu* iterator, long offset)
	{
		*(byte**)iterator += offset * 32L;
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VectorIteratorNotEqual(std.xv* left, std.xv* right)
	{
		// Only the stored element pointers are compared, so iterators over different containers
		// can compare unequal even at matching positions.
		return *(void**)left != *(void**)right;
	}

	/// <summary>
	/// The item lies 16 bytes past the start of the node the iterator points to.
	/// </summary>
	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemAddress(std.xo* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemAtNode(std.xo* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorEquals(std.xa* left, std.xa* right)
	{
		return *(void**)left == *(void**)right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorNotEqual(std.xa* left, std.xa* right)
	{
		return *(void**)left != *(void**)right;
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemFromNode(std.xe* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	/// <summary>
	/// The value lies 32 bytes past the start of the node, unlike the 16-byte offset used for the
	/// list item nodes.
	/// </summary>
	internal static unsafe Block16I* NodeValueAddress(std.xt* iterator)
	{
		return (Block16I*)(*(byte**)iterator + 32);
	}

	internal static unsafe std.xt* AdvanceNodeIterator(std.xt* iterator)
	{
		hif((std.zd*)iterator);
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NodeIteratorEquals(std.xb* left, std.xb* right)
	{
		return *(void**)left == *(void**)right;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NodeIteratorNotEqual(std.xb* left, std.xb* right)
	{
		return *(void**)left != *(void**)right;
	}

	internal static unsafe std.xx* CopyTreeIterator(std.xw* source, std.xx* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe std.ef* TreeValueAddress(std.xx* iterator)
	{
		return (std.ef*)(*(byte**)iterator + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TreeIteratorNotEqual(std.xy* left, std.xy* right)
	{
		return *(void**)left != *(void**)right;
	}

	/// <summary>
	/// Only the stored pointer is overwritten; no method is called on the interface it held.
	/// </summary>
	internal static unsafe ATL.xm* ClearComPointer(ATL.xm* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe IStream* ReadStreamPointer(ATL.xz* holder)
	{
		return *(IStream**)holder;
	}

	internal static unsafe IStream** StreamPointerAddress(ATL.xz* holder)
	{
		return (IStream**)holder;
	}

	internal static unsafe ATL.xn* ClearComPointerN(ATL.xn* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe IPicture** PicturePointerAddress(ATL.ya* holder)
	{
		return (IPicture**)holder;
	}

	internal static unsafe ATL.yb* ReadPicturePointer(ATL.ya* holder)
	{
		return *(ATL.yb**)holder;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CursorEquals(std.xc* left, std.xc* right)
	{
		return *(void**)left == *(void**)right;
	}

	internal static unsafe void ReleaseBlock(std.yc* holder)
	{
		// The holder's first field is the block pointer; the holder itself is not freed.
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.yd* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.ye* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.yf* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe void ReleaseBlock(std.yg* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.yh* CopyIteratorTo(std.xk* source, std.yh* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe void DestroyIterator(std.xk* iterator)
	{
		hbr(iterator);
	}

	internal static unsafe std.yj* GetSelf(std.yj* self)
	{
		return self;
	}

	internal static unsafe void ReleaseBlock(std.yk* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.yi** NodePointerAddress(std.yi* node)
	{
		return (std.yi**)node;
	}

	internal static unsafe std.ym* CopyCursorTo(std.xp* source, std.ym* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe void ResetCursor(std.xp* cursor)
	{
		hhg(cursor);
	}

	internal static unsafe std.yn* SelfAddress(std.yn* self)
	{
		return self;
	}

	internal static unsafe void ReleaseBlock(std.yo* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.yq** NodeBlockAddress(std.yq* node)
	{
		return (std.yq**)node;
	}

	internal static unsafe std.xt* LookupNodeByKey(std.xq* tree, std.xt* result, int* keyValue)
	{
		*(void**)result = hhj(tree, keyValue);
		return result;
	}

	internal static unsafe std.yt** HeadNodePointer(std.xq* tree)
	{
		// The first field of tree holds the head node pointer; the offset helpers below add 8 and
		// 16 bytes to that same pointer.
		return *(std.yt***)tree;
	}

	internal static unsafe std.yt** SentinelPointer(std.xq* tree)
	{
		// Address 16 bytes into the head node.
		return (std.yt**)(*(byte**)tree + 16);
	}

	internal static unsafe std.yt** SizePointer(std.xq* tree)
	{
		// Address 8 bytes into the head node.
		return (std.yt**)(*(byte**)tree + 8);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LessThanInt(std.yr* comparer, int* left, int* right)
	{
		// Strict comparison: equal keys give false, so two equal keys are never ordered before
		// each other.
		return *left < *right;
	}

	internal static unsafe std.yr* ConvertNode(std.ye* source, std.yr* result)
	{
		return result;
	}

	internal static unsafe std.ys* SelfReference(std.ys* self)
	{
		return self;
	}

	internal static unsafe void ReleaseBlock(std.yu* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.yv* ReturnPointer(std.yu* source, std.yv* result)
	{
		return result;
	}

	/// <summary>
	/// count is not read; the whole block is freed through its start pointer, so block must be the
	/// pointer the matching allocator returned.
	/// </summary>
	internal static unsafe void FreeNodeArray(std.yv* allocator, std.yt* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe std.yt** NodePointerCast(std.yt* node)
	{
		return (std.yt**)node;
	}

	internal static unsafe std.yx* SelfReferenceYx(std.yx* self)
	{
		return self;
	}

	/// <summary>
	/// container is not read; the iterator holds only the element pointer.
	/// </summary>
	internal static unsafe std.xu* ConstructIteratorFromString(std.xu* iterator, std.ef* target, std._Container_base0* container)
	{
		*(std.ef**)iterator = target;
		return iterator;
	}

	internal static unsafe std.ef* ReadVectorPointer(std.xv* iterator)
	{
		return *(std.ef**)iterator;
	}

	internal static unsafe std.xv* AdvanceVectorIterator(std.xv* iterator)
	{
		*(byte**)iterator += 32;
		return iterator;
	}

	internal static unsafe std.xv* AdvanceVectorIteratorBy(std.xv* iterator, long offset)
	{
		*(byte**)iterator += offset * 32L;
		return iterator;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool VectorIteratorEquals(std.xv* left, std.xv* right)
	{
		return *(void**)left == *(void**)right;
	}

	/// <summary>
	/// list is not read; the iterator holds only the node pointer.
	/// </summary>
	internal static unsafe std.xo* InitPicconIterator(std.xo* iterator, std.yi* node, std.yl* list)
	{
		*(std.yi**)iterator = node;
		return iterator;
	}

	internal static unsafe std.xa* InitIterator(std.xa* iterator, std.yi* node, std.yl* list)
	{
		*(std.yi**)iterator = node;
		return iterator;
	}

	internal static unsafe std.xe* CopyIteratorToXe(std.xa* source, std.xe* result)
	{
		*(void**)result = *(void**)source;
		return result;
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* IteratorItemAddress(std.xa* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	internal static unsafe pcu.CPCPicconDB._picconitem* PicconItemOfNode(std.xe* iterator)
	{
		return (pcu.CPCPicconDB._picconitem*)(*(byte**)iterator + 16);
	}

	internal static unsafe void NoOpParameters(Block24C* allocator, pcu._pcuparameters* first, pcu._pcuparameters* last)
	{
	}

	internal static unsafe std.za* ReturnAllocator(std.yz* source, std.za* result)
	{
		return result;
	}

	internal static unsafe std.xt* InitNodeIterator(std.xt* iterator, std.yt* node, std.yw* tree)
	{
		*(std.yt**)iterator = node;
		return iterator;
	}

	internal static unsafe Block16I* NodeSentinelAddress(std.xt* iterator)
	{
		return (Block16I*)(*(byte**)iterator + 32);
	}

	internal static unsafe std.xb* AdvanceTreeIterator(std.xb* iterator)
	{
		hif((std.zd*)iterator);
		return iterator;
	}

	internal static unsafe std.yt* ReadTreeNodePointer(std.zd* iterator)
	{
		return *(std.yt**)iterator;
	}

	internal static unsafe void ClearTree(std.xw* tree)
	{
		hig(tree);
	}

	internal static unsafe void ReleaseBlock(std.ze* holder)
	{
		delete(*(void**)holder);
	}

	internal static unsafe std.zg** TreeNodeBlockAddress(std.zg* node)
	{
		return (std.zg**)node;
	}

	internal static unsafe std.xx* InitTreeIterator(std.xx* iterator, std.zg* node, std.zf* tree)
	{
		*(std.zg**)iterator = node;
		return iterator;
	}

	internal static unsafe std.ef* TreeValueOfNode(std.xy* iterator)
	{
		return (std.ef*)(*(byte**)iterator + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TreeIteratorEquals(std.xy* left, std.xy* right)
	{
		return *(void**)left == *(void**)right;
	}

	internal static unsafe ATL.xz* ClearStreamPointer(ATL.xz* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe ATL.ya* ClearPicturePointer(ATL.ya* holder)
	{
		*(void**)holder = null;
		return holder;
	}

	internal static unsafe std.xc* InitCursor(std.xc* cursor, std.yq* node, std.yp* list)
	{
		*(std.yq**)cursor = node;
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

	internal static unsafe Block16I* ValueIdentity(Block16I* value)
	{
		return value;
	}

	internal static unsafe void ReleaseNodeBlock(std.yk* allocator, std.yi* node)
	{
		delete((void*)node);
	}

	internal static unsafe std.zk* ReturnNodeAllocator(std.yk* source, std.zk* result)
	{
		return result;
	}

	internal static unsafe void FreeNodeBlock(std.zk* allocator, std.yi* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe void ReleaseNodeBlockYq(std.yo* allocator, std.yq* node)
	{
		delete((void*)node);
	}

	/// <summary>
	/// The key compared by LessThanInt is read as the first int of the 16-byte value.
	/// </summary>
	internal static unsafe int* IntPointerCast(std.xq* tree, Block16I* value)
	{
		return (int*)value;
	}

	internal static unsafe void ReleaseNodeArrayBlock(std.yu* allocator, std.yt* node)
	{
		delete((void*)node);
	}

	internal static unsafe std.yv* ReturnVectorAllocator(std.yv* self)
	{
		return self;
	}

	internal static unsafe void FreeNodeArrayBlock(std.zl* allocator, std.yt* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe std.zm* ReturnStringAllocator(std.yy* source, std.zm* result)
	{
		return result;
	}

	internal static unsafe void FreeStringBlock(std.zm* allocator, std.ef* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe std.xv* ConstructVectorIterator(std.xv* iterator, std.ef* target, std._Container_base0* container)
	{
		*(std.ef**)iterator = target;
		return iterator;
	}

	internal static unsafe void NoOpVectorAssign(std.xv* target, std.xv* source)
	{
	}

	internal static unsafe std.xe* InitPicconNode(std.xe* iterator, std.yi* node, std.yl* list)
	{
		*(std.yi**)iterator = node;
		return iterator;
	}

	internal static unsafe std.yi* PicconNodeTarget(std.xe* iterator)
	{
		return *(std.yi**)iterator;
	}

	/// <summary>
	/// Matches the count limit in AllocateParameters; changing one without the other lets a caller
	/// ask for a size that the allocator then refuses.
	/// </summary>
	internal static unsafe ulong MaxAllocationCount(Block24C* allocator)
	{
		return 35474507834056830ul;
	}

	internal static unsafe std.za* ReturnAllocatorRef(std.za* self)
	{
		return self;
	}

	internal static unsafe std.xb* InitTreeNodeIterator(std.xb* iterator, std.yt* node, std.yw* tree)
	{
		*(std.yt**)iterator = node;
		return iterator;
	}

	internal static unsafe Block16I* TreeSentinelAddress(std.xb* iterator)
	{
		return (Block16I*)(*(byte**)iterator + 32);
	}

	internal static unsafe void ReleaseTreeNodeBlock(std.ze* allocator, std.zg* node)
	{
		delete((void*)node);
	}

	internal static unsafe std.xy* InitTreeValueIterator(std.xy* iterator, std.zg* node, std.zf* tree)
	{
		*(std.zg**)iterator = node;
		return iterator;
	}

	internal static unsafe std.xf* InitListNode(std.xf* iterator, std.yq* node, std.yp* list)
	{
		*(std.yq**)iterator = node;
		return iterator;
	}

	/// <summary>
	/// container is not read; only the character pointer is stored.
	/// </summary>
	internal static unsafe std.lg* ConstructStringFromPointer(std.lg* iterator, sbyte* target, std._Container_base0* container)
	{
		*(sbyte**)iterator = target;
		return iterator;
	}

	internal static unsafe std.yh* InitNodeHandle(std.yh* iterator, std.yi* node, std.yl* list)
	{
		*(std.yi**)iterator = node;
		return iterator;
	}

	internal static unsafe std.ym* InitCursorNode(std.ym* iterator, std.yq* node, std.yp* list)
	{
		*(std.yq**)iterator = node;
		return iterator;
	}

	/// <summary>
	/// Both null arguments are passed through to hjs as given.
	/// </summary>
	internal static unsafe std.yi* AllocateNodes(std.yk* list)
	{
		return hjs(list, null, null);
	}

	internal static unsafe std.zk* ReturnNodeAllocatorRef(std.zk* self)
	{
		return self;
	}

	internal static unsafe void FreeNodeBlockZr(std.zr* allocator, std.yi* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe void ReleaseNodeBlockYd(std.yd* allocator, std.yq* node)
	{
		delete((void*)node);
	}

	/// <summary>
	/// Both null arguments are passed through to hju as given.
	/// </summary>
	internal static unsafe std.yq* AllocateNodesYo(std.yo* list)
	{
		return hju(list, null, null);
	}

	internal static unsafe std.zs* ReturnNodeAllocatorZs(std.yo* source, std.zs* result)
	{
		return result;
	}

	internal static unsafe void FreeNodeBlockZs(std.zs* allocator, std.yq* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe std.zl* ReturnArrayAllocator(std.zl* self)
	{
		return self;
	}

	internal static unsafe void FreeStringArrayBlock(std.yx* allocator, std.ef* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe std.zm* ReturnStringAllocatorRef(std.zm* self)
	{
		return self;
	}

	internal static unsafe std.zt* ReturnParameterAllocator(std.zt* self)
	{
		return self;
	}

	/// <summary>
	/// Returns null for a zero count without calling jyz, so a null result here does not by itself
	/// mean allocation failed.
	/// </summary>
	internal static unsafe pcu._pcuparameters* AllocateParameters(std.za* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// 35474507834056830 is the largest count whose product with the 520-byte record size fits
		// in 64 bits (35474507834056830 * 520 = 18446744073709551600). A larger count leaves block
		// null and takes the failure path instead of wrapping to a small allocation.
		if (count <= 35474507834056830ul)
		{
			block = @new(count * 520ul);
		}
		if (block == null)
		{
			// jyz runs on both an over-limit count and a failed @new, and null is returned
			// afterwards.
			jyz();
			return null;
		}
		return (pcu._pcuparameters*)block;
	}

	/// <summary>
	/// count is not read; the block is freed as one unit whatever count is passed.
	/// </summary>
	internal static unsafe void FreeParameters(std.za* allocator, pcu._pcuparameters* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe ulong MaxParameterCount(std.za* allocator)
	{
		return 35474507834056830ul;
	}

	internal static unsafe std.zd* InitTreeRoot(std.zd* iterator, std.yt* node, std.yw* tree)
	{
		*(std.yt**)iterator = node;
		return iterator;
	}

	/// <summary>
	/// Both null arguments are passed through to hkc as given.
	/// </summary>
	internal static unsafe std.zg* AllocateTreeNodes(std.ze* tree)
	{
		return hkc(tree, null, null);
	}

	internal static unsafe std.zu* ReturnTreeAllocator(std.ze* source, std.zu* result)
	{
		return result;
	}

	internal static unsafe void FreeTreeNodeBlock(std.zu* allocator, std.zg* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe std.zv* InitTreeHead(std.zv* iterator, std.zg* node, std.zf* tree)
	{
		*(std.zg**)iterator = node;
		return iterator;
	}

	internal static unsafe std.dh* ConstructStringFromBuffer(std.dh* iterator, sbyte* target, std._Container_base0* container)
	{
		*(sbyte**)iterator = target;
		return iterator;
	}

	internal static unsafe std.zr* ReturnNodeAllocatorZr(std.zr* self)
	{
		return self;
	}

	internal static unsafe std.zs* ReturnNodeAllocatorZsRef(std.zs* self)
	{
		return self;
	}

	internal static unsafe void FreeNodeBlockZw(std.zw* allocator, std.yq* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe void FreeParameterBlock(std.zt* allocator, pcu._pcuparameters* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe pcu._pcuparameters* AllocateParameterBlock(std.zt* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// Same limit and record size as AllocateParameters; keep both in step with
		// MaxParameterCount and MaxParameterBlockCount.
		if (count <= 35474507834056830ul)
		{
			block = @new(count * 520ul);
		}
		if (block == null)
		{
			jyz();
			return null;
		}
		return (pcu._pcuparameters*)block;
	}

	internal static unsafe ulong MaxParameterBlockCount(std.zt* allocator)
	{
		return 35474507834056830ul;
	}

	internal static unsafe std.zu* ReturnTreeAllocatorRef(std.zu* self)
	{
		return self;
	}

	internal static unsafe void FreeTreeBlock(std.zy* allocator, std.zg* block, ulong count)
	{
		delete((void*)block);
	}

	internal static unsafe std.yi* AllocateNodeArray(std.zk* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// 329406144173384850 * 56 = 18446744073709551600, the largest multiple of the 56-byte node
		// size that fits in 64 bits.
		if (count <= 329406144173384850ul)
		{
			block = @new(count * 56ul);
		}
		if (block == null)
		{
			jyz();
			return null;
		}
		return (std.yi*)block;
	}

	internal static unsafe std.yq* AllocatePairArray(std.zs* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// 768614336404564650 * 24 = 18446744073709551600, so count * 24 cannot wrap below this
		// limit.
		if (count <= 768614336404564650ul)
		{
			block = @new(count * 24ul);
		}
		if (block == null)
		{
			jyz();
			return null;
		}
		return (std.yq*)block;
	}

	internal static unsafe std.zw* ReturnPairAllocator(std.zw* self)
	{
		return self;
	}

	internal static unsafe ulong MaxParameterBlockCountZt(std.zt* allocator)
	{
		return 35474507834056830ul;
	}

	internal static unsafe std.zg* AllocateTreeNodeArray(std.zu* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		// 384307168202282325 * 48 = 18446744073709551600, so count * 48 cannot wrap below this
		// limit.
		if (count <= 384307168202282325ul)
		{
			block = @new(count * 48ul);
		}
		if (block == null)
		{
			jyz();
			return null;
		}
		return (std.zg*)block;
	}

	internal static unsafe std.zy* ReturnTreeBlockAllocator(std.zy* self)
	{
		return self;
	}

	internal static unsafe std.yi* AllocateNodeArrayZr(std.zr* allocator, ulong count)
	{
		if (count == 0ul)
		{
			return null;
		}
		void* block = null;
		if (count <= 329406144173384850ul)
		{
			block = @new(count * 56ul);
		}
		if (block == null)
		{
			jyz();
			return null;
		}
		return (std.yi*)block;
	}

	internal static unsafe std.yq* AllocatePairArrayZw(std.zw* allocator, ulong count)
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
			jyz();
			return null;
		}
		return (std.yq*)block;
	}

	internal static unsafe std.yt* AllocateTreeArray(std.yv* allocator, ulong count)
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
			jyz();
			return null;
		}
		return (std.yt*)block;
	}

	internal static unsafe std.zg* AllocateTreeBlock(std.zy* allocator, ulong count)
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
			jyz();
			return null;
		}
		return (std.zg*)block;
	}

	/// <summary>
	/// Subtracts the raw stored addresses, so the result is in bytes, not elements. Example: 0x1010
	/// minus 0x1000 gives 16.
	/// </summary>
	internal static unsafe long PointerDifference(std.dh* left, std.dh* right)
	{
		return *(long*)left - *(long*)right;
	}
}
