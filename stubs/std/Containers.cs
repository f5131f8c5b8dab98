// Replaces the internals of the C++ standard containers the native half calls: vector, list and
// map destructors, node creation, the map's lower bound, insert and iterator step, shared_ptr
// copy and release, and the uninitialised copy/move/fill loops over element ranges.
using System.Threading;
using pcu;

internal partial class Module1
{
	// Vector destructors: each element, then the storage.
	internal static unsafe void DestroyFilterItemVector(std.FilterItemVector* self)
	{
		for (_filteriteminfo* p = self->First; p < self->Last; p++)
		{
			ReleaseFilterItems(null, p);
		}
		FreeVector((void**)self);
	}

	internal static unsafe void DestroyToningItemVector(std.ToningItemVector* self)
	{
		for (_toningiteminfo* p = self->First; p < self->Last; p++)
		{
			ReleaseToningItems(null, p);
		}
		FreeVector((void**)self);
	}

	internal static unsafe void DestroyWbItemVector(std.WbItemVector* self)
	{
		for (_wbiteminfo* p = self->First; p < self->Last; p++)
		{
			ClearString(&p->caption);
		}
		FreeVector((void**)self);
	}

	internal static unsafe void DestroyAdlItemVector(std.AdlItemVector* self)
	{
		for (_adliteminfo* p = self->First; p < self->Last; p++)
		{
			ClearString(&p->caption);
		}
		FreeVector((void**)self);
	}

	internal static unsafe void DestroyPositionVector(std.PositionVector* self) => FreeVector((void**)self);

	internal static unsafe void DestroyStringVector(StringVector* self)
	{
		for (std.@string* p = self->First; p < self->Last; p++)
		{
			ClearString(p);
		}
		FreeVector((void**)self);
	}

	internal static unsafe void DestroyRenderedDataVector(RenderedDataVector* self)
	{
		for (SharedRenderedData* p = self->First; p < self->Last; p++)
		{
			ReleaseShared(p->Rep);
		}
		FreeVector((void**)self);
	}

	// Frees a vector's storage (first, last, end) and leaves it empty.
	private static unsafe void FreeVector(void** self)
	{
		delete(self[0]);
		self[0] = self[1] = self[2] = null;
	}

	// Destroy an element in place; the storage stays.
	internal static unsafe void ReleaseFilterItems(std.FilterItemAllocator* al, _filteriteminfo* p) => ClearString(&p->caption);
	internal static unsafe void ReleaseToningItems(std.ToningItemAllocator* al, _toningiteminfo* p) => ClearString(&p->caption);

	// List destructors: each node with its element, then the head node.
	internal static unsafe void DestroyPicconItemList(std.PicconItemList* self)
	{
		if (self->Head != null)
		{
			for (std.PicconItemNode* node = self->Head->Next; node != self->Head; node = node->Next)
			{
				DestroyPicconItem(&node->Value);
			}
		}
		FreeList((void**)self);
	}

	internal static unsafe void DestroyIntList(std.IntList* self) => FreeList((void**)self);

	internal static unsafe void DestroyStringList(std.StringList* self)
	{
		if (self->Head != null)
		{
			for (std.StringListNode* node = self->Head->Next; node != self->Head; node = node->Next)
			{
				ClearString(&node->Value);
			}
		}
		FreeList((void**)self);
	}

	// Frees the nodes of a list (head pointer, size; every node starts with next, prev).
	private static unsafe void FreeList(void** self)
	{
		void** head = (void**)self[0];
		if (head == null)
		{
			return;
		}
		void** node = (void**)head[0];
		while (node != head)
		{
			void** next = (void**)node[0];
			delete(node);
			node = next;
		}
		delete(head);
		self[0] = null;
		self[1] = null;
	}

	// _Buynode: a node whose links are next and prev, or itself where they are null (a head).
	internal static unsafe std.PicconItemNode* BuyPicconItemNode(std.PicconItemListAlloc* self, std.PicconItemNode* next, std.PicconItemNode* prev) => (std.PicconItemNode*)BuyNode(56, next, prev);
	internal static unsafe std.IntListNode* BuyIntListNode(std.IntListAlloc* self, std.IntListNode* next, std.IntListNode* prev) => (std.IntListNode*)BuyNode(24, next, prev);
	internal static unsafe std.StringListNode* BuyStringListNode(std.StringListAlloc* self, std.StringListNode* next, std.StringListNode* prev) => (std.StringListNode*)BuyNode(48, next, prev);

	private static unsafe void* BuyNode(ulong size, void* next, void* prev)
	{
		void** node = (void**)@new(size);
		node[0] = next != null ? next : node;
		node[1] = prev != null ? prev : node;
		return node;
	}

	// The map (a sorted binary tree under a head node; it is kept in order, not rebalanced).
	private static unsafe std.IntMapNode* TreeHead(std.IntMap* tree)
	{
		if (tree->Head == null)
		{
			std.IntMapNode* head = (std.IntMapNode*)@new(48);
			head->Left = head->Parent = head->Right = head;
			head->Color = 1;
			head->IsNil = 1;
			tree->Head = head;
			tree->Size = 0;
		}
		return tree->Head;
	}

	/// <summary>
	/// A new node holding value, its links at the head (nil).
	/// </summary>
	internal static unsafe std.IntMapNode* BuyIntMapNode(std.IntMapBuy* self, IntMapPair* value)
	{
		std.IntMapNode* node = (std.IntMapNode*)@new(48);
		node->Left = node->Parent = node->Right = self->Head;
		node->Color = 0;
		node->IsNil = 0;
		node->Value = *value;
		return node;
	}

	/// <summary>
	/// The first node whose key is not less than key, or the head.
	/// </summary>
	internal static unsafe std.IntMapNode* IntMapLowerBound(std.IntMap* self, int* key)
	{
		std.IntMapNode* where = TreeHead(self);
		for (std.IntMapNode* node = where->Parent; node->IsNil == 0;)
		{
			if (node->Value.Key < *key)
			{
				node = node->Right;
			}
			else
			{
				where = node;
				node = node->Left;
			}
		}
		return where;
	}

	/// <summary>
	/// Inserts value unless its key is there; result holds the node with that key and whether it
	/// was inserted.
	/// </summary>
	internal static unsafe IntMapInsertResult* IntMapInsert(std.IntMap* self, IntMapInsertResult* result, bool leftish, IntMapPair* value, std._Nil nil)
	{
		std.IntMapNode* head = TreeHead(self);
		std.IntMapNode* parent = head;
		bool left = true;
		for (std.IntMapNode* node = head->Parent; node->IsNil == 0;)
		{
			parent = node;
			if (value->Key < node->Value.Key)
			{
				left = true;
				node = node->Left;
			}
			else if (node->Value.Key < value->Key)
			{
				left = false;
				node = node->Right;
			}
			else
			{
				result->Node = node;
				result->Inserted = 0;
				return result;
			}
		}
		std.IntMapNode* added = BuyIntMapNode((std.IntMapBuy*)self, value);
		added->Parent = parent;
		if (parent == head)
		{
			head->Parent = head->Left = head->Right = added;
		}
		else if (left)
		{
			parent->Left = added;
			if (parent == head->Left)
			{
				head->Left = added;
			}
		}
		else
		{
			parent->Right = added;
			if (parent == head->Right)
			{
				head->Right = added;
			}
		}
		self->Size++;
		result->Node = added;
		result->Inserted = 1;
		return result;
	}

	/// <summary>
	/// Steps a map iterator to the next key in order; the head (end) stays where it is.
	/// </summary>
	internal static unsafe void AdvanceIntMapIterator(std.IntMapUncheckedIterator* self)
	{
		std.IntMapNode* node = self->Node;
		if (node->IsNil != 0)
		{
			return;
		}
		if (node->Right->IsNil == 0)
		{
			node = node->Right;
			while (node->Left->IsNil == 0)
			{
				node = node->Left;
			}
		}
		else
		{
			std.IntMapNode* parent;
			while ((parent = node->Parent)->IsNil == 0 && node == parent->Right)
			{
				node = parent;
			}
			node = parent;
		}
		self->Node = node;
	}

	internal static unsafe void ClearIntMapIterator(std.IntMapUncheckedIterator* self)
	{
		self->Node = null;
	}

	/// <summary>
	/// shared_ptr copy construction: one more owner.
	/// </summary>
	internal static unsafe void CopySharedRenderedDataPtr(std.SharedRenderedDataPtr* self, std.SharedRenderedDataPtr* other)
	{
		*self = *other;
		if (self->Rep != null)
		{
			Interlocked.Increment(ref self->Rep->Uses);
		}
	}

	// One owner less: the last one destroys the object, the last weak one frees the block.
	private static unsafe void ReleaseShared(std._Ref_count_base* rep)
	{
		if (rep == null || Interlocked.Decrement(ref rep->Uses) != 0)
		{
			return;
		}
		rep->Destroy(rep->Object);
		if (Interlocked.Decrement(ref rep->Weaks) == 0)
		{
			delete(rep);
		}
	}

	// Uninitialised copies and moves: each element built in place from its source. A moved-from
	// range is destroyed by the caller afterwards, so moves copy too.
	internal static unsafe _filteriteminfo* CopyConstructFilterItemRange(_filteriteminfo* first, _filteriteminfo* last, _filteriteminfo* dest, std.FilterInfoAllocatorWrap* al, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (; first != last; first++, dest++)
		{
			CopyConstructFilterItem(dest, first);
		}
		return dest;
	}

	internal static unsafe _toningiteminfo* CopyConstructToningItemRange(_toningiteminfo* first, _toningiteminfo* last, _toningiteminfo* dest, std.ToningInfoAllocatorWrap* al, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (; first != last; first++, dest++)
		{
			CopyConstructToningItem(dest, first);
		}
		return dest;
	}

	internal static unsafe _position* CopyConstructPositionRange(_position* first, _position* last, _position* dest, std.PositionAllocatorWrap* al, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (; first != last; first++, dest++)
		{
			*dest = *first;
		}
		return dest;
	}

	internal static unsafe _position* CopyConstructPositionRangeTyped(_position* first, _position* last, _position* dest, std.PositionAllocatorWrap* al, _position* valueType, std._Nonscalar_ptr_iterator_tag tag) => CopyConstructPositionRange(first, last, dest, al, tag);
	internal static unsafe _filteriteminfo* UninitCopyFilterItemsTagged(_filteriteminfo* first, _filteriteminfo* last, _filteriteminfo* dest, std.FilterAllocator* al, std._Nonscalar_ptr_iterator_tag tag) => CopyConstructFilterItemRange(first, last, dest, null, tag);
	internal static unsafe _toningiteminfo* UninitCopyToningItemsTagged(_toningiteminfo* first, _toningiteminfo* last, _toningiteminfo* dest, std.ToningAllocator* al, std._Nonscalar_ptr_iterator_tag tag) => CopyConstructToningItemRange(first, last, dest, null, tag);
	internal static unsafe _filteriteminfo* MoveFilterItemsTagged(_filteriteminfo* first, _filteriteminfo* last, _filteriteminfo* dest, std.FilterAllocator* al, long valueType, std._Nonscalar_ptr_iterator_tag tag) => CopyConstructFilterItemRange(first, last, dest, null, tag);
	internal static unsafe _toningiteminfo* MoveToningItemsTagged(_toningiteminfo* first, _toningiteminfo* last, _toningiteminfo* dest, std.ToningAllocator* al, long valueType, std._Nonscalar_ptr_iterator_tag tag) => CopyConstructToningItemRange(first, last, dest, null, tag);

	internal static unsafe _wbiteminfo* MoveWbItemsTagged(_wbiteminfo* first, _wbiteminfo* last, _wbiteminfo* dest, std.WbAllocator* al, long valueType, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (; first != last; first++, dest++)
		{
			CopyConstructWbItem(dest, first);
		}
		return dest;
	}

	internal static unsafe _adliteminfo* CopyConstructAdlItemRange(_adliteminfo* first, _adliteminfo* last, _adliteminfo* dest, std.AdlInfoAllocatorWrap* al, ulong valueType, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (; first != last; first++, dest++)
		{
			CopyConstructAdjItem(dest, first);
		}
		return dest;
	}

	internal static unsafe _wbiteminfo* MoveWbItemsForwardTagged(_wbiteminfo* first, _wbiteminfo* last, _wbiteminfo* dest, std.WbAllocator* al, std._Nonscalar_ptr_iterator_tag tag) => MoveWbItemsTagged(first, last, dest, al, 0L, tag);
	internal static unsafe _adliteminfo* MoveAdjItemsTagged(_adliteminfo* first, _adliteminfo* last, _adliteminfo* dest, std.AdjAllocator* al, long valueType, std._Nonscalar_ptr_iterator_tag tag) => CopyConstructAdlItemRange(first, last, dest, null, 0ul, tag);
	internal static unsafe _adliteminfo* MoveAdjItemsForwardTagged(_adliteminfo* first, _adliteminfo* last, _adliteminfo* dest, std.AdjAllocator* al, std._Nonscalar_ptr_iterator_tag tag) => CopyConstructAdlItemRange(first, last, dest, null, 0ul, tag);

	internal static unsafe _pcuparameters* CopyConstructParametersRange(_pcuparameters* first, _pcuparameters* last, _pcuparameters* dest, std.ParametersAllocatorWrap* al, _pcuparameters* valueType, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (; first != last; first++, dest++)
		{
			CopyConstructParameters(dest, first);
		}
		return dest;
	}

	internal static unsafe SharedRenderedData* CopyConstructSharedRenderedDataRange(SharedRenderedData* first, SharedRenderedData* last, SharedRenderedData* dest, std.SharedRenderedDataAllocatorWrap* al, ulong valueType, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (; first != last; first++, dest++)
		{
			CopySharedRenderedDataPtr((std.SharedRenderedDataPtr*)dest, (std.SharedRenderedDataPtr*)first);
		}
		return dest;
	}

	// Value-initialise count elements: value 0 and an empty caption.
	internal static unsafe void DefaultFillFilterItemsTagged(_filteriteminfo* first, ulong count, std.FilterAllocator* al, long valueType, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (ulong i = 0; i < count; i++)
		{
			first[i] = default;
		}
	}

	internal static unsafe void DefaultFillToningItemsTagged(_toningiteminfo* first, ulong count, std.ToningAllocator* al, long valueType, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (ulong i = 0; i < count; i++)
		{
			first[i] = default;
		}
	}
}
