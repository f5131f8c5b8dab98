/*
 * Supplies small runtime helpers that the rest of Module1 calls as static methods on raw pointers.
 * They include an allocator backed by malloc and free whose lock, priority and status hooks do
 * nothing, and typed array allocators that cap the element count before multiplying by the element
 * size. There are also overflow-checked add and multiply routines that return an error code
 * instead of wrapping, handle transfers, Win32 critical-section and COM BSTR/VARIANT wrappers, and
 * destruction helpers that run a destructor and optionally free. The only field written here is
 * moduleInitialized, set by MarkInitialized; every other method reads or writes only through the
 * pointers it is given or by calling other helpers.
 */
using std;
using pcu;
using bellerio;
using bellerio.abstract_allocator;

internal partial class Module1
{
    /// <summary>
    /// Copies through __ExceptionPtrCopy and hands back self, so assignments can be chained.
    /// </summary>
    internal static unsafe std.exception_ptr* ExceptionPtrAssign(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(self, _Rhs);
        return self;
    }

    /// <summary>
    /// Allocates nothing: the caller's storage at _Where is returned as is and size is ignored, so
    /// the caller must already own at least size bytes there.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Its body is empty, so calling it releases nothing at pointer or where. This two-argument
    /// form is also the cleanup call in CopyPointerRange and CopyCharAllocatorPointerRange.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* where)
    {
    }

    /// <summary>
    /// priority is ignored and every request goes straight to malloc, so a null result from malloc
    /// reaches the caller unchanged rather than becoming an exception.
    /// </summary>
    internal static unsafe void* AllocateBlock(bellerio.abstract_allocator.default_allocator* self, ulong size, bellerio.abstract_allocator.priority_type priority)
    {
        return malloc(size);
    }

    /// <summary>
    /// The block from AllocateBlock is plain heap memory, so locking yields the same address and
    /// lockType is ignored; ReleaseAllocationLock accordingly has nothing to undo.
    /// </summary>
    internal static unsafe void* LockAllocation(bellerio.abstract_allocator.default_allocator* self, void* allocation, bellerio.abstract_allocator.lock_type lockType)
    {
        return allocation;
    }

    internal static unsafe void ReleaseAllocationLock(bellerio.abstract_allocator.default_allocator* self, void* allocation)
    {
    }

    /// <summary>
    /// Must only receive pointers from AllocateBlock, since both sides go through the C runtime
    /// heap.
    /// </summary>
    internal static unsafe void FreeBlock(bellerio.abstract_allocator.default_allocator* self, void* allocation)
    {
        free(allocation);
    }

    /// <summary>
    /// Reports available for any pointer, including null or one already freed, because no
    /// per-allocation record is kept.
    /// </summary>
    internal static unsafe bellerio.abstract_allocator.allocation_status GetAllocationStatus(bellerio.abstract_allocator.default_allocator* self, void* allocation)
    {
        return bellerio.abstract_allocator.allocation_status.available;
    }

    internal static unsafe void NotifyAllocationDone(bellerio.abstract_allocator.default_allocator* self, void* allocation)
    {
    }

    internal static unsafe void SetAllocationPriority(bellerio.abstract_allocator.default_allocator* self, void* allocation, bellerio.abstract_allocator.priority_type priority)
    {
    }

    /// <summary>
    /// Returns a fixed constant no matter what self holds or how much has been allocated.
    /// </summary>
    internal static unsafe ulong GetAllocationLimit(bellerio.abstract_allocator.default_allocator* self)
    {
        return 8796093022208ul;
    }

    internal static double hypot(double x, double y)
    {
        return _hypot(x, y);
    }

    /// <summary>
    /// memmove allows the source and destination ranges to overlap. A zero _Count returns _First1
    /// without calling memmove, so null pointers are acceptable in that case.
    /// </summary>
    internal static unsafe sbyte* CopyBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        if (_Count == 0ul)
        {
            return _First1;
        }
        // memmove returns its destination argument, so the result equals _First1.
        return (sbyte*)memmove(_First1, _First2, _Count);
    }

    internal static unsafe void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe void ResetIteratorBase(std._Iterator_base0* self, void* parent)
    {
    }

    /// <summary>
    /// Binds the iterator by copying the first pointer-sized field of the container into the
    /// iterator's first field. A null _Parent leaves the iterator untouched rather than clearing
    /// it.
    /// </summary>
    internal static unsafe void BindIteratorToContainer(std._Iterator_base12* self, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(void**)self = *(void**)_Parent;
        }
    }

    /// <summary>
    /// Copies nothing from other; only self is returned, and EeAssign below behaves the same.
    /// </summary>
    internal static unsafe std.ed* EdAssign(std.ed* self, std.ed* other)
    {
        return self;
    }

    internal static unsafe std._Ignore* IgnoreValue(std._Ignore* self)
    {
        return self;
    }

    internal static unsafe std.ee* EeAssign(std.ee* self, std.ee* other)
    {
        return self;
    }

    /// <summary>
    /// Each of the six release helpers for exception types casts to std.exception and calls
    /// DestructException, so each relies on the exception part starting at the object's first byte.
    /// </summary>
    internal static unsafe void ReleaseRuntimeError(std.runtime_error* self)
    {
        DestructException((std.exception*)self);
    }

    internal static unsafe void ReleaseOverflowError(std.overflow_error* self)
    {
        DestructException((std.exception*)self);
    }

    internal static unsafe void ReleaseUnderflowError(std.underflow_error* self)
    {
        DestructException((std.exception*)self);
    }

    /// <summary>
    /// Compares addresses, not contents: two distinct category objects are unequal even if they
    /// hold the same data, so each category must exist as a single instance.
    /// </summary>
    internal static unsafe bool SameErrorCategory(std.error_category* self, std.error_category* _Right)
    {
        return self == _Right;
    }

    /// <summary>
    /// The code value is read as the first four bytes of the error_code object;
    /// GetErrorConditionValue reads error_condition the same way.
    /// </summary>
    internal static unsafe int GetErrorCodeValue(std.error_code* self)
    {
        return *(int*)self;
    }

    internal static unsafe int GetErrorConditionValue(std.error_condition* self)
    {
        return *(int*)self;
    }

    internal static unsafe void ReleaseSystemErrorBase(std._System_error* self)
    {
        DestructException((std.exception*)self);
    }

    internal static unsafe void ReleaseSystemError(std.system_error* self)
    {
        DestructException((std.exception*)self);
    }

    internal static unsafe void ReleaseIosFailure(std.ios_base.failure* self)
    {
        DestructException((std.exception*)self);
    }

    /// <summary>
    /// A value that is zero or has its top bit set, once cast to int, is returned unchanged, so
    /// success and values already in HRESULT form pass through. Any other value keeps only its low
    /// 16 bits, joined with 0x80070000: 5 becomes 0x80070005, which is -2147024891, and 0x10005
    /// gives the same result.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        if ((int)x <= 0)
        {
            return (int)x;
        }
        return (int)((x & 0xFFFFu) | 0x80070000u);
    }

    /// <summary>
    /// Widening to ulong before multiplying makes the product exact, since two 32-bit factors never
    /// exceed 64 bits. On overflow a negative code is returned and *piResult is left as it was:
    /// 65536 * 65536 = 4294967296 exceeds uint.MaxValue and fails.
    /// </summary>
    internal static unsafe int MultiplyUInt32Checked(uint* piResult, uint iLeft, uint iRight)
    {
        ulong product = (ulong)iLeft * iRight;
        if (product > uint.MaxValue)
        {
            return -2147024362;
        }
        *piResult = (uint)product;
        return 0;
    }

    /// <summary>
    /// No arguments accompany the raised exception: the count is 0 and the argument array is null.
    /// </summary>
    internal static unsafe void RaiseSehException(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    /// <summary>
    /// hr is not tested for success here, so every call reaches a throw helper. One specific
    /// failure code goes to AfxThrowMemoryException, and every other value, including 0, goes to
    /// AfxThrowOleException. Callers must check hr before calling.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Empty body: no critical section is set up here; InitCriticalSection performs the
    /// initialisation.
    /// </summary>
    internal static unsafe void InitCriticalSectionWrapper(ATL.CComCriticalSection* self)
    {
    }

    /// <summary>
    /// A zero result from InitializeCriticalSectionEx means failure. GetLastError is read right away so no later call can
    /// overwrite it. Success returns 0.
    /// </summary>
    internal static unsafe int InitCriticalSection(ATL.CComCriticalSection* self)
    {
        int hr = 0;
        // The CComCriticalSection pointer is used directly as the Win32 critical section, with
        // spin count 0 and no flags.
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0)
        {
            hr = HRESULT_FROM_WIN32(GetLastError());
        }
        return hr;
    }

    /// <summary>
    /// Always reports 0, since DeleteCriticalSection gives no status. The section must have been
    /// initialised by InitCriticalSection first.
    /// </summary>
    internal static unsafe int DeleteCriticalSectionWrapper(ATL.CComCriticalSection* self)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    /// <summary>
    /// The copy is made by byte length rather than by scanning for a terminator, so embedded zero
    /// characters and odd byte counts survive. A null BSTR yields null without allocating; a
    /// non-null result is a new string the caller must free.
    /// </summary>
    internal static unsafe char* CopyBstr(ATL.CComBSTR* self)
    {
        char* bstr = *(char**)self;
        if (bstr == null)
        {
            return null;
        }
        return SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen(bstr));
    }

    /// <summary>
    /// Only a null pointer counts as empty; a non-null BSTR of length zero reports false.
    /// </summary>
    internal static unsafe bool IsBstrEmpty(ATL.CComBSTR* self)
    {
        return *(char**)self == null;
    }

    /// <summary>
    /// The VARIANT is taken from the start of the CComVariant, and VariantCopy's HRESULT is passed
    /// back unchanged.
    /// </summary>
    internal static unsafe int CopyVariant(ATL.CComVariant* self, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)self, pSrc);
    }

    /// <summary>
    /// Stores pMgr in the first pointer field of the nil string data.
    /// </summary>
    internal static unsafe void SetNilStringManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr)
    {
        *(ATL.IAtlStringMgr**)self = pMgr;
    }

    /// <summary>
    /// The span is one 64-bit value, copied whole; self is returned for chaining.
    /// </summary>
    internal static unsafe ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span)
    {
        *(long*)self = *(long*)span;
        return self;
    }

    /// <summary>
    /// Reports 0 without doing any work.
    /// </summary>
    internal static int _AfxInitManaged()
    {
        return 0;
    }

    internal static unsafe CDumpContext* AssignDumpContext(CDumpContext* self, CDumpContext* dcSrc)
    {
        return self;
    }

    /// <summary>
    /// Moves ownership: the handle is read first, then h is cleared, then self receives the handle,
    /// so h ends empty. With self == h, the sequence reads the handle, clears it and writes it
    /// back, leaving it in place. Any handle self held before is overwritten without being closed.
    /// </summary>
    internal static unsafe ATL.CHandle* TransferHandle(ATL.CHandle* self, ATL.CHandle* h)
    {
        void* handle = *(void**)h;
        *(void**)h = null;
        *(void**)self = handle;
        return self;
    }

    /// <summary>
    /// Overwrites without closing any handle already held, so the caller must detach or close it
    /// first.
    /// </summary>
    internal static unsafe void SetHandle(ATL.CHandle* self, void* h)
    {
        *(void**)self = h;
    }

    /// <summary>
    /// The caller becomes responsible for the returned handle, and self is left null.
    /// </summary>
    internal static unsafe void* DetachHandle(ATL.CHandle* self)
    {
        void* handle = *(void**)self;
        *(void**)self = null;
        return handle;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ReleaseClassFactoriesBase(ATL.CAtlReleaseManagedClassFactories* self)
    {
        return self;
    }

    /// <summary>
    /// ExitCallback is registered through _atexit_m to run when the process exits.
    /// </summary>
    internal static unsafe void RegisterExitCallback()
    {
        _atexit_m(&ExitCallback);
    }

    /// <summary>
    /// Reinterprets the pointer rather than adjusting it, so the interface part must lie at offset
    /// zero of CAtlStringMgr.
    /// </summary>
    internal static unsafe ATL.IAtlStringMgr* GetStringManagerInterface(ATL.CAtlStringMgr* self)
    {
        return (ATL.IAtlStringMgr*)self;
    }

    /// <summary>
    /// Always returns true once InitializeModuleCore has returned.
    /// </summary>
    internal static unsafe bool EnsureInitialized()
    {
        InitializeModuleCore();
        return true;
    }

    /// <summary>
    /// moduleInitialized is set only after InitializeModuleCore returns, so an exception from InitializeModuleCore leaves it unset.
    /// </summary>
    internal static unsafe void MarkInitialized()
    {
        InitializeModuleCore();
        moduleInitialized = true;
    }

    internal static unsafe bellerio.image_lock* AssignImageLock(bellerio.image_lock* self, bellerio.image_lock* other)
    {
        return self;
    }

    internal static unsafe bellerio.image_adjust* AssignImageAdjust(bellerio.image_adjust* self, bellerio.image_adjust* other)
    {
        return self;
    }

    /// <summary>
    /// Stores pEA in the first pointer field of the manager, replacing any previous value without
    /// releasing it.
    /// </summary>
    internal static unsafe void SetExposureSettings(pcu.CPreviewAdjustmentManager* self, IBellerioImageAdjustment_ExposureSettings* pEA)
    {
        *(IBellerioImageAdjustment_ExposureSettings**)self = pEA;
    }

    /// <summary>
    /// The mutex pointer is stored before LockMutex runs, so ReleaseAutoLock later unlocks exactly
    /// that mutex. Each AcquireAutoLock must be matched by one ReleaseAutoLock on the same object,
    /// or the mutex stays locked.
    /// </summary>
    internal static unsafe pcu.CPcuAutoLock* AcquireAutoLock(pcu.CPcuAutoLock* self, pcu.CPcuMutex* mtx)
    {
        *(pcu.CPcuMutex**)self = mtx;
        LockMutex(mtx);
        return self;
    }

    internal static unsafe void ReleaseAutoLock(pcu.CPcuAutoLock* self)
    {
        UnlockMutex(*(pcu.CPcuMutex**)self);
    }

    /// <summary>
    /// Bit 0 of flags decides whether memory is also freed. With flags = 1, DestructImageManager
    /// runs and then delete; with flags = 0, only the destructor runs. self is returned in both
    /// cases, so after flags = 1 it is just an address and must not be dereferenced.
    /// DestroyRomeFrame follows the same rule.
    /// </summary>
    internal static unsafe void* DestroyImageManager(pcu.CImageManager* self, uint flags)
    {
        DestructImageManager(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void* DestroyRomeFrame(pcu.CPCRomeFrame* self, uint flags)
    {
        DestructRomeFrame(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void ClearString(std.@string* self)
    {
        TidyString(self, true, 0ul);
    }

    /// <summary>
    /// The self check skips assigning an object from itself; offset 0 with the largest count
    /// requests all of _Right.
    /// </summary>
    internal static unsafe std.@string* CopyAssignString(std.@string* self, std.@string* _Right)
    {
        if (self != _Right)
        {
            AssignSubstring(self, _Right, 0ul, ulong.MaxValue);
        }
        return self;
    }

    /// <summary>
    /// Each of the five Clear*Vector helpers forwards to the matching Destroy*Vector.
    /// </summary>
    internal static unsafe void ClearFilterItemVector(FilterItemVector* self)
    {
        DestroyFilterItemVector(self);
    }

    internal static unsafe void ClearToningItemVector(ToningItemVector* self)
    {
        DestroyToningItemVector(self);
    }

    internal static unsafe void ClearPositionVector(std.PositionVector* self)
    {
        DestroyPositionVector(self);
    }

    internal static unsafe void ClearWbItemVector(WbItemVector* self)
    {
        DestroyWbItemVector(self);
    }

    internal static unsafe void ClearAdlItemVector(AdlItemVector* self)
    {
        DestroyAdlItemVector(self);
    }

    /// <summary>
    /// Returns the first pointer field as is; no reference count is changed here.
    /// </summary>
    internal static unsafe IBellerioImage* GetImage(SharedImage* self)
    {
        return *(IBellerioImage**)self;
    }

    /// <summary>
    /// Unlike CopyAssignString, there is no self-check, and the result of AssignSubstring is returned directly.
    /// </summary>
    internal static unsafe std.@string* AssignWholeString(std.@string* self, std.@string* _Right)
    {
        return AssignSubstring(self, _Right, 0ul, ulong.MaxValue);
    }

    internal static unsafe std.CharAllocator* GetSelf(std.CharAllocator* self)
    {
        return self;
    }

    /// <summary>
    /// Empty: other is not read and no allocator state is released.
    /// </summary>
    internal static unsafe void ReleaseStringAlloc(std.StringAlloc* self, std.CharAllocatorWrap* other)
    {
    }

    /// <summary>
    /// Writes nothing into result and returns it, so whatever result already holds is what the
    /// caller sees.
    /// </summary>
    internal static unsafe std.CharAllocatorWrap* GetAllocator(std.StringAlloc* self, std.CharAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe std.CharAllocatorWrap* CopyCharAllocatorWrap(std.CharAllocatorWrap* self, std.CharAllocatorWrap* result)
    {
        return result;
    }

    /// <summary>
    /// Only the first pointer field of the vector is copied into the iterator, and no container
    /// link is recorded; the toning and position overloads below do the same.
    /// </summary>
    internal static unsafe std.FilterItemVectorIterator* GetBeginIterator(FilterItemVector* self, std.FilterItemVectorIterator* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.FilterInfoAllocator* GetSelf(std.FilterInfoAllocator* self)
    {
        return self;
    }

    internal static unsafe std.FilterInfoAllocatorWrap* GetAllocator(std.FilterInfoVectorAlloc* self, std.FilterInfoAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe std.FilterInfoAllocatorWrap* CopyFilterInfoAllocatorWrap(std.FilterInfoAllocatorWrap* self, std.FilterInfoAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe std.ToningItemVectorIterator* GetBeginIterator(ToningItemVector* self, std.ToningItemVectorIterator* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.ToningInfoAllocator* GetSelf(std.ToningInfoAllocator* self)
    {
        return self;
    }

    internal static unsafe std.ToningInfoAllocatorWrap* GetAllocator(std.ToningInfoVectorAlloc* self, std.ToningInfoAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe std.ToningInfoAllocatorWrap* CopyToningInfoAllocatorWrap(std.ToningInfoAllocatorWrap* self, std.ToningInfoAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe std.PositionVectorIterator* GetBeginIterator(std.PositionVector* self, std.PositionVectorIterator* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.PositionAllocator* GetSelf(std.PositionAllocator* self)
    {
        return self;
    }

    internal static unsafe std.PositionAllocatorWrap* GetAllocator(std.PositionVectorAlloc* self, std.PositionAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe std.PositionAllocatorWrap* CopyPositionAllocatorWrap(std.PositionAllocatorWrap* self, std.PositionAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe IBellerioImage* GetImage(std.ImagePtr* self)
    {
        return *(IBellerioImage**)self;
    }

    internal static unsafe std.CharAllocatorWrap* GetSelf(std.CharAllocatorWrap* self)
    {
        return self;
    }

    /// <summary>
    /// Nothing is copied from _Right and self is returned; the other ConstructAllocatorWrap
    /// overloads match.
    /// </summary>
    internal static unsafe std.CharAllocatorWrap* ConstructAllocatorWrap(std.CharAllocatorWrap* self, std.CharAllocator* _Right)
    {
        return self;
    }

    /// <summary>
    /// _Count is not used; the whole block is passed to the one-argument delete, so _Ptr must come
    /// from the matching allocate call.
    /// </summary>
    internal static unsafe void FreeChars(std.CharAllocatorWrap* self, sbyte* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.CharAllocator* AssignCharAllocator(std.CharAllocator* self, std.CharAllocator* _Al)
    {
        return self;
    }

    /// <summary>
    /// Equals the largest count AllocateFilterItems accepts: 461168601842738790 * 40 =
    /// 18446744073709551600, while one more element would need 18446744073709551640 bytes, above
    /// ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong GetMaxSize(FilterItemVector* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.FilterInfoAllocatorWrap* GetSelf(std.FilterInfoAllocatorWrap* self)
    {
        return self;
    }

    internal static unsafe std.FilterInfoAllocatorWrap* ConstructAllocatorWrap(std.FilterInfoAllocatorWrap* self, std.FilterInfoAllocator* _Right)
    {
        return self;
    }

    internal static unsafe pcu._filteriteminfo* AllocateFilterItems(std.FilterInfoAllocatorWrap* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 461168601842738790ul)
            {
                block = @new(_Count * 40ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._filteriteminfo*)block;
    }

    internal static unsafe void FreeFilterItems(std.FilterInfoAllocatorWrap* self, pcu._filteriteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.FilterInfoAllocator* AssignFilterInfoAllocator(std.FilterInfoAllocator* self, std.FilterInfoAllocator* _Al)
    {
        return self;
    }

    internal static unsafe ulong GetMaxSize(ToningItemVector* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.ToningInfoAllocatorWrap* GetSelf(std.ToningInfoAllocatorWrap* self)
    {
        return self;
    }

    internal static unsafe std.ToningInfoAllocatorWrap* ConstructAllocatorWrap(std.ToningInfoAllocatorWrap* self, std.ToningInfoAllocator* _Right)
    {
        return self;
    }

    /// <summary>
    /// Same scheme as AllocateFilterItems with 40-byte elements: _Count = 2 requests 80 bytes, and
    /// any count above 461168601842738790 is refused through ThrowBadAlloc.
    /// </summary>
    internal static unsafe pcu._toningiteminfo* AllocateToningItems(std.ToningInfoAllocatorWrap* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 461168601842738790ul)
            {
                block = @new(_Count * 40ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._toningiteminfo*)block;
    }

    internal static unsafe void FreeToningItems(std.ToningInfoAllocatorWrap* self, pcu._toningiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.ToningInfoAllocator* AssignToningInfoAllocator(std.ToningInfoAllocator* self, std.ToningInfoAllocator* _Al)
    {
        return self;
    }

    /// <summary>
    /// 1152921504606846975 is 2^60 - 1, the largest count whose 16-byte size fits in ulong: times
    /// 16 it gives 2^64 - 16.
    /// </summary>
    internal static unsafe ulong GetMaxSize(std.PositionVector* self)
    {
        return 1152921504606846975ul;
    }

    /// <summary>
    /// Empty body: no elements between _First and _Last are copied into the vector.
    /// </summary>
    internal static unsafe void CopyPositions(std.PositionVector* self, pcu._position* _First, pcu._position* _Last)
    {
    }

    internal static unsafe std.PositionAllocatorWrap* GetSelf(std.PositionAllocatorWrap* self)
    {
        return self;
    }

    internal static unsafe std.PositionAllocatorWrap* ConstructAllocatorWrap(std.PositionAllocatorWrap* self, std.PositionAllocator* _Right)
    {
        return self;
    }

    internal static unsafe pcu._position* AllocatePositions(std.PositionAllocatorWrap* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 1152921504606846975ul)
            {
                block = @new(_Count * 16ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._position*)block;
    }

    internal static unsafe void FreePositions(std.PositionAllocatorWrap* self, pcu._position* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.PositionAllocator* AssignPositionAllocator(std.PositionAllocator* self, std.PositionAllocator* _Al)
    {
        return self;
    }

    internal static unsafe std.WbInfoAllocatorWrap* GetAllocator(std.WbInfoVectorAlloc* self, std.WbInfoAllocatorWrap* result)
    {
        return result;
    }

    /// <summary>
    /// _Count is unused and the whole array goes to delete; FreeAdlItems below works the same way.
    /// </summary>
    internal static unsafe void FreeWbItems(std.WbInfoAllocatorWrap* self, pcu._wbiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.AdlInfoAllocatorWrap* GetAllocator(std.AdlInfoVectorAlloc* self, std.AdlInfoAllocatorWrap* result)
    {
        return result;
    }

    internal static unsafe void FreeAdlItems(std.AdlInfoAllocatorWrap* self, pcu._adliteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Stores only the element pointer; _Pvector is not recorded, so the iterator keeps no link
    /// back to its vector. The toning and position overloads below behave the same.
    /// </summary>
    internal static unsafe std.FilterItemVectorIterator* InitIterator(std.FilterItemVectorIterator* self, pcu._filteriteminfo* _Parg, std._Container_base0* _Pvector)
    {
        *(pcu._filteriteminfo**)self = _Parg;
        return self;
    }

    internal static unsafe std.ToningItemVectorIterator* InitIterator(std.ToningItemVectorIterator* self, pcu._toningiteminfo* _Parg, std._Container_base0* _Pvector)
    {
        *(pcu._toningiteminfo**)self = _Parg;
        return self;
    }

    internal static unsafe std.PositionVectorIterator* InitIterator(std.PositionVectorIterator* self, pcu._position* _Parg, std._Container_base0* _Pvector)
    {
        *(pcu._position**)self = _Parg;
        return self;
    }

    /// <summary>
    /// One less than ulong.MaxValue; the GetMaxSize overloads for the char allocators return
    /// ulong.MaxValue itself.
    /// </summary>
    internal static unsafe ulong GetMaxSize(std.@string* self)
    {
        return 18446744073709551614ul;
    }

    internal static unsafe std.CharAllocator* CopyCharAllocator(std.CharAllocator* self, std.CharAllocator* result)
    {
        return result;
    }

    /// <summary>
    /// The MoveAllocator overloads copy nothing from other and return self.
    /// </summary>
    internal static unsafe std.CharAllocator* MoveAllocator(std.CharAllocator* self, std.CharAllocator* other)
    {
        return self;
    }

    internal static unsafe void FreeChars(std.CharAllocator* self, sbyte* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.WideCharAllocator* MoveAllocator(std.WideCharAllocator* self, std.WideCharAllocator* other)
    {
        return self;
    }

    internal static unsafe std.FilterInfoAllocator* CopyFilterInfoAllocator(std.FilterInfoAllocator* self, std.FilterInfoAllocator* result)
    {
        return result;
    }

    internal static unsafe std.FilterInfoAllocator* MoveAllocator(std.FilterInfoAllocator* self, std.FilterInfoAllocator* other)
    {
        return self;
    }

    internal static unsafe void FreeFilterItems(std.FilterInfoAllocator* self, pcu._filteriteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Same checks as the wrapper overload above: nothing is allocated for zero, and the cap of
    /// 461168601842738790 keeps _Count * 40 from wrapping.
    /// </summary>
    internal static unsafe pcu._filteriteminfo* AllocateFilterItems(std.FilterInfoAllocator* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 461168601842738790ul)
            {
                block = @new(_Count * 40ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._filteriteminfo*)block;
    }

    internal static unsafe ulong GetMaxSize(std.FilterInfoAllocatorWrap* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.ToningInfoAllocator* CopyToningInfoAllocator(std.ToningInfoAllocator* self, std.ToningInfoAllocator* result)
    {
        return result;
    }

    internal static unsafe std.ToningInfoAllocator* MoveAllocator(std.ToningInfoAllocator* self, std.ToningInfoAllocator* other)
    {
        return self;
    }

    internal static unsafe void FreeToningItems(std.ToningInfoAllocator* self, pcu._toningiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe pcu._toningiteminfo* AllocateToningItems(std.ToningInfoAllocator* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 461168601842738790ul)
            {
                block = @new(_Count * 40ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._toningiteminfo*)block;
    }

    internal static unsafe ulong GetMaxSize(std.ToningInfoAllocatorWrap* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.PositionAllocator* CopyPositionAllocator(std.PositionAllocator* self, std.PositionAllocator* result)
    {
        return result;
    }

    internal static unsafe std.PositionAllocator* MoveAllocator(std.PositionAllocator* self, std.PositionAllocator* other)
    {
        return self;
    }

    internal static unsafe void FreePositions(std.PositionAllocator* self, pcu._position* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Mirrors the wrapper's AllocatePositions: counts up to 2^60 - 1 become 16-byte elements, zero
    /// gives null, and any other request that cannot be met ends in ThrowBadAlloc.
    /// </summary>
    internal static unsafe pcu._position* AllocatePositions(std.PositionAllocator* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 1152921504606846975ul)
            {
                block = @new(_Count * 16ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._position*)block;
    }

    internal static unsafe ulong GetMaxSize(std.PositionAllocatorWrap* self)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe void FreeWbItems(std.WbInfoAllocator* self, pcu._wbiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.WbInfoAllocatorWrap* GetSelf(std.WbInfoAllocatorWrap* self)
    {
        return self;
    }

    internal static unsafe void FreeAdlItems(std.AdlInfoAllocator* self, pcu._adliteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.AdlInfoAllocatorWrap* GetSelf(std.AdlInfoAllocatorWrap* self)
    {
        return self;
    }

    internal static unsafe sbyte* AllocateChars(std.CharAllocatorWrap* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            block = @new(_Count);
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)block;
    }

    internal static unsafe ulong GetMaxSize(std.CharAllocatorWrap* self)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// These three caps match the GetMaxSize values for the same element types: 40-byte items for
    /// filter and toning, 16-byte items for positions.
    /// </summary>
    internal static unsafe ulong GetAllocatorMaxSize(std.FilterInfoAllocator* _Al)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetAllocatorMaxSize(std.ToningInfoAllocator* _Al)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetAllocatorMaxSize(std.PositionAllocator* _Al)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe std.WbInfoAllocator* GetSelf(std.WbInfoAllocator* self)
    {
        return self;
    }

    internal static unsafe std.AdlInfoAllocator* GetSelf(std.AdlInfoAllocator* self)
    {
        return self;
    }

    internal static unsafe sbyte* AllocateChars(std.CharAllocator* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            block = @new(_Count);
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)block;
    }

    internal static unsafe ulong GetMaxSize(std.CharAllocator* _Al)
    {
        return ulong.MaxValue;
    }

    internal static unsafe ulong GetMaxSize(std.FilterInfoAllocator* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetMaxSize(std.ToningInfoAllocator* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetMaxSize(std.PositionAllocator* self)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe ulong GetMaxSizeAlt(std.CharAllocator* self)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// The test subtracts instead of adding, so the check itself cannot wrap. With tLeft =
    /// ulong.MaxValue - 1 and tRight = 2, the remaining room is 1, which is less than 2, so a
    /// negative code comes back and *ptResult is not written.
    /// </summary>
    internal static unsafe int AddUInt64Checked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (ulong.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// pszCategoryName is neither read nor stored, and self is returned as is; every
    /// SetCategoryName overload that follows does the same.
    /// </summary>
    internal static unsafe ATL.lj* SetCategoryNameLj(ATL.lj* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.ll* SetCategoryNameLl(ATL.ll* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.ln* SetCategoryNameLn(ATL.ln* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.lq* SetCategoryNameLq(ATL.lq* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.ls* SetCategoryNameLs(ATL.ls* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.lu* SetCategoryNameLu(ATL.lu* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.lw* SetCategoryNameLw(ATL.lw* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.ly* SetCategoryNameLy(ATL.ly* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.ma* SetCategoryNameMa(ATL.ma* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mc* SetCategoryNameMc(ATL.mc* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.me* SetCategoryNameMe(ATL.me* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mg* SetCategoryNameMg(ATL.mg* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mi* SetCategoryNameMi(ATL.mi* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mk* SetCategoryNameMk(ATL.mk* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mm* SetCategoryNameMm(ATL.mm* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mo* SetCategoryNameMo(ATL.mo* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mq* SetCategoryNameMq(ATL.mq* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.ms* SetCategoryNameMs(ATL.ms* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mu* SetCategoryNameMu(ATL.mu* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.mw* SetCategoryNameMw(ATL.mw* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.my* SetCategoryNameMy(ATL.my* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.na* SetCategoryNameNa(ATL.na* self, char* pszCategoryName)
    {
        return self;
    }

    internal static unsafe ATL.nc* SetCategoryNameNc(ATL.nc* self, char* pszCategoryName)
    {
        return self;
    }

    /// <summary>
    /// A zero left factor is handled first, both because the product is 0 and because the next test
    /// divides by tLeft. The division test avoids computing an overflowing product: for tLeft =
    /// tRight = 4294967296, ulong.MaxValue / tLeft is 4294967295, less than tRight, so the call
    /// fails without writing *ptResult.
    /// </summary>
    internal static unsafe int MultiplyUInt64Checked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (tLeft == 0ul)
        {
            *ptResult = 0ul;
            return 0;
        }
        if (ulong.MaxValue / tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft * tRight;
        return 0;
    }

    /// <summary>
    /// For a positive tLeft, int.MaxValue - tLeft is the room left before overflow: tLeft =
    /// 2147483000 leaves 647, so tRight = 1000 fails and *ptResult is left unchanged.
    /// </summary>
    internal static unsafe int AddInt32Checked(int* ptResult, int tLeft, int tRight)
    {
        if (int.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    internal static unsafe void ReleaseHeapPtr(ATL.CHeapPtr* self)
    {
        FreeHeapPtr(self);
    }

    /// <summary>
    /// nAlign must be a power of two: adding nAlign - 1 and then masking off the low bits rounds
    /// up. n = 13 with nAlign = 8 gives 20 &amp; ~7 = 16, while an already aligned 16 gives 23
    /// &amp; ~7 = 16.
    /// </summary>
    internal static int AlignUp(int n, uint nAlign)
    {
        return (n + (int)nAlign - 1) & ~((int)nAlign - 1);
    }

    /// <summary>
    /// Same room test as AddUInt64Checked: tLeft = 4294967290 leaves 5, so tRight = 6 fails and
    /// *ptResult keeps its value.
    /// </summary>
    internal static unsafe int AddUInt32Checked(uint* ptResult, uint tLeft, uint tRight)
    {
        if (uint.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// _Right is not read; the result is true exactly when the stored bitmap pointer is non-null,
    /// which makes this a comparison against null. IsSharedBitmapEmpty returns the opposite.
    /// </summary>
    internal static unsafe bool IsSharedBitmapNotEqual(SharedBitmap* _Left, void* _Right)
    {
        return *(void**)_Left != null;
    }

    /// <summary>
    /// Returns false whatever the arguments, so two char allocator wrappers never compare unequal;
    /// both AlwaysEqualAllocators overloads below return true in every case.
    /// </summary>
    internal static unsafe bool NeverEqualAllocators(std.CharAllocatorWrap* _Left, std.CharAllocatorWrap* _Right)
    {
        return false;
    }

    /// <summary>
    /// Writes *value into the slot at _Ptr when _Ptr is non-null; a null _Ptr skips the write and
    /// still counts as done. If the dereference throws, constructed stays false and the finally
    /// block calls the two-pointer delete, whose body is empty here, so nothing is freed.
    /// </summary>
    internal static unsafe void CopyPointerRange(std.CharAllocatorWrap* self, sbyte** _Ptr, sbyte** value)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *value;
            }
            // Set only after the write completes, so the finally block can tell a normal exit from
            // an exception.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void ReleasePointerRange(std.CharAllocatorWrap* self, sbyte** _Ptr)
    {
    }

    internal static unsafe sbyte* IdentityPointer(sbyte* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Empty body: no position between _First and _Last is touched and _Al is not used;
    /// DestroyPositionsTagged is likewise empty.
    /// </summary>
    internal static unsafe void DestroyPositions(pcu._position* _First, pcu._position* _Last, std.PositionAllocatorWrap* _Al)
    {
    }

    /// <summary>
    /// typeTag is not read; otherwise this is the same zero check, count cap and ThrowBadAlloc path
    /// as AllocateFilterItems, and the toning and position variants below match their own
    /// allocators.
    /// </summary>
    internal static unsafe pcu._filteriteminfo* AllocateFilterItemsNoAlloc(ulong _Count, pcu._filteriteminfo* typeTag)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 461168601842738790ul)
            {
                block = @new(_Count * 40ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._filteriteminfo*)block;
    }

    internal static unsafe pcu._toningiteminfo* AllocateToningItemsNoAlloc(ulong _Count, pcu._toningiteminfo* typeTag)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 461168601842738790ul)
            {
                block = @new(_Count * 40ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._toningiteminfo*)block;
    }

    internal static unsafe pcu._position* AllocatePositionsNoAlloc(ulong _Count, pcu._position* typeTag)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 1152921504606846975ul)
            {
                block = @new(_Count * 16ul);
            }
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (pcu._position*)block;
    }

    internal static unsafe sbyte* AllocateBytesNoAlloc(ulong _Count, sbyte* typeTag)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            block = @new(_Count);
            if (block == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)block;
    }

    internal static unsafe bool IsSharedBitmapEmpty(SharedBitmap* _Left, void* _Right)
    {
        return *(void**)_Left == null;
    }

    internal static unsafe bool AlwaysEqualAllocators(std.CharAllocatorWrap* _Left, std.CharAllocatorWrap* _Right)
    {
        return true;
    }

    internal static unsafe bool AlwaysEqualAllocators(std.CharAllocator* _Left, std.CharAllocator* _Right)
    {
        return true;
    }

    internal static unsafe sbyte** IdentitySbytePointer(sbyte** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same write and cleanup as CopyPointerRange, with _Al not read.
    /// </summary>
    internal static unsafe void CopyCharAllocatorPointerRange(std.CharAllocator* _Al, sbyte** _Ptr, sbyte** value)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *_Ptr = *value;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal static unsafe void ReleaseCharAllocatorPointerRange(std.CharAllocator* _Al, sbyte** _Ptr)
    {
    }

    /// <summary>
    /// The arguments are not read; every call yields the default tag value, and the other
    /// *IteratorTag helpers do the same.
    /// </summary>
    internal static unsafe std._Nonscalar_ptr_iterator_tag FilterIteratorTag(pcu._filteriteminfo* first, pcu._filteriteminfo* last)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag ToningIteratorTag(pcu._toningiteminfo* first, pcu._toningiteminfo* last)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag PositionIteratorTag(pcu._position* first, pcu._position* last)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static unsafe void DestroyPositionsTagged(pcu._position* _First, pcu._position* _Last, std.PositionAllocatorWrap* _Al, std._Nonscalar_ptr_iterator_tag tag)
    {
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag WbIteratorTag(pcu._wbiteminfo* first, pcu._wbiteminfo* last)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag AdlIteratorTag(pcu._adliteminfo* first, pcu._adliteminfo* last)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Returns the stored CBitmap pointer as is; the BitmapPtr overload reads its first field the
    /// same way.
    /// </summary>
    internal static unsafe CBitmap* GetBitmap(SharedBitmap* self)
    {
        return *(CBitmap**)self;
    }

    internal static unsafe CBitmap* GetBitmap(std.BitmapPtr* self)
    {
        return *(CBitmap**)self;
    }

    internal static unsafe pcu._filteriteminfo* IdentityFilterItem(pcu._filteriteminfo* _Src)
    {
        return _Src;
    }
}
