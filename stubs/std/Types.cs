// Replaces the C++ standard library types the native half uses (std::string/wstring, vector,
// list, map, shared_ptr, exceptions, allocator and iterator tags) with native structs of the
// same sizes. Allocators and tags carry no data; iterators hold the element or node pointer.
using System.Runtime.InteropServices;
using pcu;

namespace std
{
	// std::string. All zero is the empty string; Data, when set, is a heap block of Capacity + 1
	// bytes ending in a zero byte. The last 8 bytes keep the 32-byte size.
	internal unsafe struct @string { public sbyte* Data; public ulong Size; public ulong Capacity; public ulong Unused; }
	// std::wstring, laid out like string with 2-byte characters.
	internal unsafe struct wstring { public char* Data; public ulong Size; public ulong Capacity; public ulong Unused; }

	// vector<T>: first element, one past the last element, end of storage.
	internal unsafe struct AdlItemVector { public _adliteminfo* First; public _adliteminfo* Last; public _adliteminfo* End; }
	internal unsafe struct FilterItemVector { public _filteriteminfo* First; public _filteriteminfo* Last; public _filteriteminfo* End; }
	internal unsafe struct ToningItemVector { public _toningiteminfo* First; public _toningiteminfo* Last; public _toningiteminfo* End; }
	internal unsafe struct WbItemVector { public _wbiteminfo* First; public _wbiteminfo* Last; public _wbiteminfo* End; }
	internal unsafe struct PositionVector { public _position* First; public _position* Last; public _position* End; }

	// Lists: a head node (Next is the first element, Prev the last) and the count.
	internal unsafe struct PicconItemList { public PicconItemNode* Head; public ulong Size; }
	internal unsafe struct PicconItemNode { public PicconItemNode* Next; public PicconItemNode* Prev; public CPCPicconDB._picconitem Value; }
	internal unsafe struct IntList { public IntListNode* Head; public ulong Size; }
	internal unsafe struct IntListNode { public IntListNode* Next; public IntListNode* Prev; public int Value; }
	internal unsafe struct StringList { public StringListNode* Head; public ulong Size; }
	internal unsafe struct StringListNode { public StringListNode* Next; public StringListNode* Prev; public @string Value; }
	// map<int, 8-byte value>: the head node's Parent is the root, Left the leftmost, Right the
	// rightmost node; IsNil marks the head.
	internal unsafe struct IntMap { public IntMapNode* Head; public ulong Size; }
	internal unsafe struct IntMapNode { public IntMapNode* Left; public IntMapNode* Parent; public IntMapNode* Right; public sbyte Color; public sbyte IsNil; public IntMapPair Value; }

	// Iterators and single-pointer holders: the pointer sits at offset 0.
	internal unsafe struct PicconItemUncheckedIterator { public PicconItemNode* Node; }
	internal unsafe struct PicconItemConstIterator { public PicconItemNode* Node; }
	internal unsafe struct PicconItemIterator { public PicconItemNode* Node; }
	internal unsafe struct PicconItemUncheckedConstIterator { public PicconItemNode* Node; }
	internal unsafe struct IntListIterator { public IntListNode* Node; }
	internal unsafe struct IntListConstIterator { public IntListNode* Node; }
	internal unsafe struct IntListUncheckedIterator { public IntListNode* Node; }
	internal unsafe struct IntMapIterator { public IntMapNode* Node; }
	internal unsafe struct IntMapConstIterator { public IntMapNode* Node; }
	internal unsafe struct IntMapUncheckedIterator { public IntMapNode* Node; }
	internal unsafe struct StringListIterator { public StringListNode* Node; }
	internal unsafe struct StringListConstIterator { public StringListNode* Node; }
	internal unsafe struct StringListUncheckedConstIterator { public StringListNode* Node; }
	internal unsafe struct StringListUncheckedIterator { public StringListNode* Node; }
	internal unsafe struct StringVectorIterator { public @string* Ptr; }
	internal unsafe struct StringVectorConstIterator { public @string* Ptr; }
	internal unsafe struct FilterItemVectorIterator { public _filteriteminfo* Ptr; }
	internal unsafe struct ToningItemVectorIterator { public _toningiteminfo* Ptr; }
	internal unsafe struct PositionVectorIterator { public _position* Ptr; }
	internal unsafe struct PositionVectorConstIterator { public _position* Ptr; }
	internal unsafe struct WbItemVectorIterator { public _wbiteminfo* Ptr; }
	internal unsafe struct WbConstIterator { public _wbiteminfo* Ptr; }
	internal unsafe struct AdlItemVectorIterator { public _adliteminfo* Ptr; }
	internal unsafe struct AdjIterator { public _adliteminfo* Ptr; }
	internal unsafe struct AdjConstIterator { public _adliteminfo* Ptr; }
	internal unsafe struct StringIterator { public sbyte* Ptr; }
	internal unsafe struct StringConstIterator { public sbyte* Ptr; }
	internal unsafe struct WStringIterator { public char* Ptr; }
	internal unsafe struct WStringConstIterator { public char* Ptr; }
	internal unsafe struct RenderedDataVectorIterator { public SharedRenderedData* Ptr; }
	internal unsafe struct RenderedDataVectorConstIterator { public SharedRenderedData* Ptr; }
	internal unsafe struct RenderServicePtr { public INikonImageRenderService* Ptr; }
	internal unsafe struct LoadServicePtr { public INikonImageLoadService* Ptr; }
	internal unsafe struct DebayerServicePtr { public INikonDebayerService* Ptr; }
	internal unsafe struct StockFilterServicePtr { public INikonStockFilterComposerService* Ptr; }
	internal unsafe struct FilterComposerPtr { public INikonFilterComposer* Ptr; }
	internal unsafe struct ImagePtr { public IBellerioImage* Ptr; }
	internal unsafe struct BitmapPtr { public CBitmap* Ptr; }
	internal unsafe struct BytePtr { public byte* Ptr; }
	internal unsafe struct yc { public void* Block; }
	internal unsafe struct yf { public void* Block; }
	// Node owners seen through the list or tree they belong to: the head node comes first.
	internal unsafe struct PicconItemListAlloc { public PicconItemNode* Head; }
	internal unsafe struct IntListAlloc { public IntListNode* Head; }
	internal unsafe struct StringListAlloc { public StringListNode* Head; }
	internal unsafe struct IntMapBuy { public IntMapNode* Head; }
	internal unsafe struct IntListBuy { public IntListNode* Head; }
	internal unsafe struct IntMapCompAlloc { public IntMapNode* Head; }

	// shared_ptr<CPCURenderedData>.
	internal unsafe struct SharedRenderedDataPtr { public CPCURenderedData* Ptr; public _Ref_count_base* Rep; }
	// The control block of a shared pointer: owners, weak owners, and how to free the object.
	internal unsafe struct _Ref_count_base { public int Uses; public int Weaks; public void* Object; public delegate*<void*, void> Destroy; }
	internal unsafe struct exception_ptr { public void* Object; public _Ref_count_base* Rep; }

	/// <summary>
	/// The library's std::exception is polymorphic, so it begins with a vtable pointer ahead of the
	/// message pointer and the ownership flag. This stub has no vtable pointer and holds only those
	/// two fields. The same layout is inherited by every exception type built on it below.
	/// </summary>
	internal unsafe struct exception { public sbyte* What; public byte DoFree; }
	internal struct runtime_error { public exception Base; }
	internal struct overflow_error { public runtime_error Base; }
	internal struct underflow_error { public runtime_error Base; }
	internal unsafe struct error_code { public int Value; public error_category* Category; }
	internal unsafe struct error_condition { public int Value; public error_category* Category; }
	/// <summary>
	/// The library's error_category is a polymorphic class with virtual name and message functions.
	/// This stub has no members, so error_code and error_condition point to an empty object.
	/// </summary>
	internal struct error_category { }
	internal struct _System_error { public runtime_error Base; public error_code Code; }
	internal struct system_error { public _System_error Base; }
	/// <summary>
	/// The library's ios_base holds stream state, format flags and other settings. This stub has
	/// none of that and only nests the failure exception type.
	/// </summary>
	internal struct ios_base { internal struct failure { public system_error Base; } }
	// basic_istream<char>; the sentry holds the stream it guards.
	internal struct istream
	{
		internal unsafe struct _Sentry_base { public istream* Stream; }
		internal struct sentry { public _Sentry_base Base; public byte Ok; }
	}

	internal unsafe struct _Iterator_base12 { public void* Proxy; public _Iterator_base12* Next; }
	internal unsafe struct _Container_base12 { public void* Proxy; }
	internal struct _Iterator_base0 { }
	internal struct _Container_base0 { }
	internal struct _Nonscalar_ptr_iterator_tag { }
	internal struct _Nil { }
	internal struct _Ignore { }
	internal struct nothrow_t { }
	internal struct ed { }
	internal struct ee { }
	internal struct IntLess { }

	// Allocators (stateless).
	internal struct CharAllocator { } internal struct CharAllocatorWrap { } internal struct StringAlloc { }
	internal struct WideCharAllocator { } internal struct WStringAlloc { } internal struct WideCharAllocatorWrap { }
	internal struct FilterInfoAllocator { } internal struct FilterInfoVectorAlloc { } internal struct FilterInfoAllocatorWrap { }
	internal struct ToningInfoAllocator { } internal struct ToningInfoVectorAlloc { } internal struct ToningInfoAllocatorWrap { }
	internal struct PositionAllocator { } internal struct PositionVectorAlloc { } internal struct PositionAllocatorWrap { }
	internal struct WbInfoVectorAlloc { } internal struct WbInfoAllocatorWrap { } internal struct WbInfoAllocator { }
	internal struct AdlInfoVectorAlloc { } internal struct AdlInfoAllocatorWrap { } internal struct AdlInfoAllocator { }
	internal struct FilterAllocator { } internal struct FilterItemAllocator { } internal struct FilterVectorValue { }
	internal struct ToningAllocator { } internal struct ToningItemAllocator { } internal struct ToningVectorValue { }
	internal struct WbAllocator { } internal struct WbItemAllocator { }
	internal struct AdjAllocator { } internal struct AdjItemAllocator { }
	internal struct PicconItemListVal { } internal struct yj { } internal struct PicconItemNodeAllocatorWrap { } internal struct PicconItemNodeAllocator { }
	internal struct IntListVal { } internal struct yn { } internal struct IntListNodeAllocatorWrap { } internal struct IntListNodeAllocator { }
	internal struct IntMapVal { } internal struct IntMapAlloc { } internal struct IntMapNodeAllocatorWrap { } internal struct IntMapNodeAllocator { } internal struct ys { }
	internal struct StringListVal { } internal struct StringListNodeAllocatorWrap { } internal struct StringListNodeAllocator { }
	internal struct StringAllocator { } internal struct StringVectorAlloc { } internal struct StringAllocatorWrap { }
	internal struct ParametersAllocatorWrap { } internal struct ParametersAllocator { } internal struct ParametersVectorAlloc { }
	internal struct SharedRenderedDataAllocator { } internal struct RenderedDataVectorAlloc { } internal struct SharedRenderedDataAllocatorWrap { }
}

// pair<const int, 8-byte value>, the map's element.
internal struct IntMapPair { public int Key; public long Value; }
// pair<map iterator, bool>, the result of an insert.
internal unsafe struct IntMapInsertResult { public std.IntMapNode* Node; public byte Inserted; }
// shared_ptrs: the object, then its control block.
internal unsafe struct SharedBitmap { public CBitmap* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedRenderedData { public CPCURenderedData* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedDebayerService { public INikonDebayerService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedFilterComposer { public INikonFilterComposer* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedImage { public INikonImage* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedLoadService { public INikonImageLoadService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedRenderService { public INikonImageRenderService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedStockFilterService { public INikonStockFilterComposerService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct SharedBytes { public byte* Ptr; public std._Ref_count_base* Rep; }
// vector<_pcuparameters>, vector<std::string>, vector<shared_ptr<CPCURenderedData>>.
internal unsafe struct ParametersVector { public _pcuparameters* First; public _pcuparameters* Last; public _pcuparameters* End; }
internal unsafe struct StringVector { public std.@string* First; public std.@string* Last; public std.@string* End; }
internal unsafe struct RenderedDataVector { public SharedRenderedData* First; public SharedRenderedData* Last; public SharedRenderedData* End; }
/// <summary>
/// The library's std::type_info has a virtual destructor and holds the type's name data. This stub
/// is empty and carries no name.
/// </summary>
internal struct type_info { }
