// Replaces the C++ standard library types the native half uses (std::string/wstring, vector,
// list, map, shared_ptr, exceptions, allocator and iterator tags) with native structs of the
// same sizes. Allocators and tags carry no data; iterators hold the element or node pointer.
using System.Runtime.InteropServices;
using pcu;

namespace std
{
	// std::string. All zero is the empty string; Data, when set, is a heap block of Capacity + 1
	// bytes ending in a zero byte. The last 8 bytes keep the 32-byte size.
	internal unsafe struct ef { public sbyte* Data; public ulong Size; public ulong Capacity; public ulong Unused; }
	// std::wstring, laid out like ef with 2-byte characters.
	internal unsafe struct eq { public char* Data; public ulong Size; public ulong Capacity; public ulong Unused; }

	// vector<T>: first element, one past the last element, end of storage.
	internal unsafe struct Block24A { public _adliteminfo* First; public _adliteminfo* Last; public _adliteminfo* End; }
	internal unsafe struct Block24B { public _filteriteminfo* First; public _filteriteminfo* Last; public _filteriteminfo* End; }
	internal unsafe struct Block24D { public _toningiteminfo* First; public _toningiteminfo* Last; public _toningiteminfo* End; }
	internal unsafe struct Block24E { public _wbiteminfo* First; public _wbiteminfo* Last; public _wbiteminfo* End; }
	internal unsafe struct ja { public _position* First; public _position* Last; public _position* End; }

	// Lists: a head node (Next is the first element, Prev the last) and the count.
	internal unsafe struct xk { public yi* Head; public ulong Size; }
	internal unsafe struct yi { public yi* Next; public yi* Prev; public CPCPicconDB._picconitem Value; }
	internal unsafe struct xp { public yq* Head; public ulong Size; }
	internal unsafe struct yq { public yq* Next; public yq* Prev; public int Value; }
	internal unsafe struct xw { public zg* Head; public ulong Size; }
	internal unsafe struct zg { public zg* Next; public zg* Prev; public ef Value; }
	// map<int, 8-byte value>: the head node's Parent is the root, Left the leftmost, Right the
	// rightmost node; IsNil marks the head.
	internal unsafe struct xq { public yt* Head; public ulong Size; }
	internal unsafe struct yt { public yt* Left; public yt* Parent; public yt* Right; public sbyte Color; public sbyte IsNil; public Block16I Value; }

	// Iterators and single-pointer holders: the pointer sits at offset 0.
	internal unsafe struct xa { public yi* Node; }
	internal unsafe struct xo { public yi* Node; }
	internal unsafe struct xe { public yi* Node; }
	internal unsafe struct yh { public yi* Node; }
	internal unsafe struct xc { public yq* Node; }
	internal unsafe struct xf { public yq* Node; }
	internal unsafe struct ym { public yq* Node; }
	internal unsafe struct xt { public yt* Node; }
	internal unsafe struct xb { public yt* Node; }
	internal unsafe struct zd { public yt* Node; }
	internal unsafe struct xx { public zg* Node; }
	internal unsafe struct xy { public zg* Node; }
	internal unsafe struct zv { public zg* Node; }
	internal unsafe struct ajr { public zg* Node; }
	internal unsafe struct xu { public ef* Ptr; }
	internal unsafe struct xv { public ef* Ptr; }
	internal unsafe struct de { public _filteriteminfo* Ptr; }
	internal unsafe struct df { public _toningiteminfo* Ptr; }
	internal unsafe struct dg { public _position* Ptr; }
	internal unsafe struct acg { public _position* Ptr; }
	internal unsafe struct aez { public _wbiteminfo* Ptr; }
	internal unsafe struct WbConstIterator { public _wbiteminfo* Ptr; }
	internal unsafe struct afa { public _adliteminfo* Ptr; }
	internal unsafe struct AdjIterator { public _adliteminfo* Ptr; }
	internal unsafe struct AdjConstIterator { public _adliteminfo* Ptr; }
	internal unsafe struct dh { public sbyte* Ptr; }
	internal unsafe struct lg { public sbyte* Ptr; }
	internal unsafe struct di { public char* Ptr; }
	internal unsafe struct lh { public char* Ptr; }
	internal unsafe struct agx { public Block16L* Ptr; }
	internal unsafe struct ahh { public Block16L* Ptr; }
	internal unsafe struct ahi { public INikonImageRenderService* Ptr; }
	internal unsafe struct aho { public INikonImageLoadService* Ptr; }
	internal unsafe struct ahp { public INikonDebayerService* Ptr; }
	internal unsafe struct ahq { public INikonStockFilterComposerService* Ptr; }
	internal unsafe struct ahr { public INikonFilterComposer* Ptr; }
	internal unsafe struct km { public IBellerioImage* Ptr; }
	internal unsafe struct nl { public CBitmap* Ptr; }
	internal unsafe struct abe { public byte* Ptr; }
	internal unsafe struct yc { public void* Block; }
	internal unsafe struct yf { public void* Block; }
	// Node owners seen through the list or tree they belong to: the head node comes first.
	internal unsafe struct yk { public yi* Head; }
	internal unsafe struct yo { public yq* Head; }
	internal unsafe struct ze { public zg* Head; }
	internal unsafe struct yg { public yt* Head; }
	internal unsafe struct yd { public yq* Head; }
	internal unsafe struct ye { public yt* Head; }

	// shared_ptr<CPCURenderedData>.
	internal unsafe struct aht { public CPCURenderedData* Ptr; public _Ref_count_base* Rep; }
	// The control block of a shared pointer: owners, weak owners, and how to free the object.
	internal unsafe struct _Ref_count_base { public int Uses; public int Weaks; public void* Object; public delegate*<void*, void> Destroy; }
	internal unsafe struct exception_ptr { public void* Object; public _Ref_count_base* Rep; }

	internal unsafe struct exception { public sbyte* What; public byte DoFree; }
	internal struct runtime_error { public exception Base; }
	internal struct overflow_error { public runtime_error Base; }
	internal struct underflow_error { public runtime_error Base; }
	internal unsafe struct error_code { public int Value; public error_category* Category; }
	internal unsafe struct error_condition { public int Value; public error_category* Category; }
	internal struct error_category { }
	internal struct _System_error { public runtime_error Base; public error_code Code; }
	internal struct system_error { public _System_error Base; }
	internal struct ios_base { internal struct failure { public system_error Base; } }
	// basic_istream<char>; the sentry holds the stream it guards.
	internal struct em
	{
		internal unsafe struct _Sentry_base { public em* Stream; }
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
	internal struct yr { }

	// Allocators (stateless).
	internal struct jh { } internal struct jj { } internal struct ji { }
	internal struct jp { } internal struct jq { } internal struct jr { }
	internal struct jx { } internal struct jy { } internal struct jz { }
	internal struct kc { } internal struct kd { } internal struct ke { }
	internal struct kh { } internal struct ki { } internal struct kj { }
	internal struct kw { } internal struct kx { } internal struct le { }
	internal struct la { } internal struct lb { } internal struct lf { }
	internal struct FilterAllocator { } internal struct FilterItemAllocator { } internal struct FilterVectorValue { }
	internal struct ToningAllocator { } internal struct ToningItemAllocator { } internal struct ToningVectorValue { }
	internal struct WbAllocator { } internal struct WbItemAllocator { }
	internal struct AdjAllocator { } internal struct AdjItemAllocator { }
	internal struct yl { } internal struct yj { } internal struct zk { } internal struct zr { }
	internal struct yp { } internal struct yn { } internal struct zs { } internal struct zw { }
	internal struct yw { } internal struct yu { } internal struct yv { } internal struct zl { } internal struct ys { }
	internal struct zf { } internal struct zu { } internal struct zy { }
	internal struct yx { } internal struct yy { } internal struct zm { }
	internal struct za { } internal struct zt { } internal struct yz { }
	internal struct ahj { } internal struct ahk { } internal struct ahl { }
}

// pair<const int, 8-byte value>, the map's element.
internal struct Block16I { public int Key; public long Value; }
// pair<map iterator, bool>, the result of an insert.
internal unsafe struct Block16J { public std.yt* Node; public byte Inserted; }
// shared_ptrs: the object, then its control block.
internal unsafe struct Block16K { public CBitmap* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16L { public CPCURenderedData* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16M { public INikonDebayerService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16N { public INikonFilterComposer* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16O { public INikonImage* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16P { public INikonImageLoadService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16Q { public INikonImageRenderService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16R { public INikonStockFilterComposerService* Ptr; public std._Ref_count_base* Rep; }
internal unsafe struct Block16S { public byte* Ptr; public std._Ref_count_base* Rep; }
// vector<_pcuparameters>, vector<std::string>, vector<shared_ptr<CPCURenderedData>>.
internal unsafe struct Block24C { public _pcuparameters* First; public _pcuparameters* Last; public _pcuparameters* End; }
internal unsafe struct Block24F { public std.ef* First; public std.ef* Last; public std.ef* End; }
internal unsafe struct Block24G { public Block16L* First; public Block16L* Last; public Block16L* End; }
internal struct type_info { }
