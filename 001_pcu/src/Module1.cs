using std;
using pcu;
using bellerio;
using bellerio.abstract_allocator;

internal partial class Module1
{
    internal static unsafe std.exception_ptr* ExceptionPtrAssign(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(self, _Rhs);
        return self;
    }

    internal static unsafe void* PlacementNew(ulong size, void* _Where)
    {
        return _Where;
    }

    internal static unsafe void delete(void* pointer, void* where)
    {
    }

    /// <summary>
    /// The priority is ignored. Blocks come from malloc and must be released through FreeBlock,
    /// which calls free.
    /// </summary>
    internal static unsafe void* AllocateBlock(bellerio.abstract_allocator.default_allocator* self, ulong size, bellerio.abstract_allocator.priority_type priority)
    {
        return malloc(size);
    }

    /// <summary>
    /// Locking is a no-op here: the block never moves, so its address is the locked address.
    /// </summary>
    internal static unsafe void* LockAllocation(bellerio.abstract_allocator.default_allocator* self, void* allocation, bellerio.abstract_allocator.lock_type lockType)
    {
        return allocation;
    }

    internal static unsafe void ReleaseAllocationLock(bellerio.abstract_allocator.default_allocator* self, void* allocation)
    {
    }

    internal static unsafe void FreeBlock(bellerio.abstract_allocator.default_allocator* self, void* allocation)
    {
        free(allocation);
    }

    /// <summary>
    /// Every block reports as available, since none is ever purged.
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
    /// 8796093022208 bytes is 2^43, which is 8 TiB.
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
    /// A zero count returns the destination without calling memmove. memmove handles overlapping
    /// ranges, so source and destination may overlap.
    /// </summary>
    internal static unsafe sbyte* CopyBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        if (_Count == 0ul)
        {
            return _First1;
        }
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
    /// A null parent leaves the iterator unchanged. Otherwise the first pointer-sized field of the
    /// container is copied into the iterator.
    /// </summary>
    internal static unsafe void BindIteratorToContainer(std._Iterator_base12* self, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(void**)self = *(void**)_Parent;
        }
    }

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

    internal static unsafe void ReleaseRuntimeError(std.runtime_error* self)
    {
        jyy((std.exception*)self);
    }

    internal static unsafe void ReleaseOverflowError(std.overflow_error* self)
    {
        jyy((std.exception*)self);
    }

    internal static unsafe void ReleaseUnderflowError(std.underflow_error* self)
    {
        jyy((std.exception*)self);
    }

    /// <summary>
    /// Categories are compared by address, not by name or contents.
    /// </summary>
    internal static unsafe bool SameErrorCategory(std.error_category* self, std.error_category* _Right)
    {
        return self == _Right;
    }

    /// <summary>
    /// The value is the first int field of the error code object.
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
        jyy((std.exception*)self);
    }

    internal static unsafe void ReleaseSystemError(std.system_error* self)
    {
        jyy((std.exception*)self);
    }

    internal static unsafe void ReleaseIosFailure(std.ios_base.failure* self)
    {
        jyy((std.exception*)self);
    }

    /// <summary>
    /// Values that are zero or negative as a signed int pass through unchanged, so success codes
    /// and values that already carry the severity bit are never re-wrapped. Any other value keeps
    /// only its low 16 bits, with the severity bit and facility 7 added: 5 becomes 0x80070005.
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
    /// The product is formed in 64 bits so it cannot wrap before the range test. For example, 65536
    /// * 65536 = 4294967296 exceeds uint.MaxValue and fails. On failure *piResult is left
    /// untouched.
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

    internal static unsafe void RaiseSehException(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    /// <summary>
    /// One specific code becomes an MFC memory exception. Every other value, including any the
    /// caller passes unchecked, becomes an OLE exception carrying hr.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    internal static unsafe void InitCriticalSectionWrapper(ATL.CComCriticalSection* self)
    {
    }

    /// <summary>
    /// A zero result from jyo means failure. GetLastError is read right away so no later call can
    /// overwrite it. Success returns 0.
    /// </summary>
    internal static unsafe int InitCriticalSection(ATL.CComCriticalSection* self)
    {
        int hr = 0;
        if (jyo((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0)
        {
            hr = HRESULT_FROM_WIN32(GetLastError());
        }
        return hr;
    }

    internal static unsafe int DeleteCriticalSectionWrapper(ATL.CComCriticalSection* self)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    /// <summary>
    /// The byte length is used so embedded nulls and odd byte counts are copied exactly. A null
    /// BSTR returns null without allocating. The caller owns the returned copy.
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
    /// Only a null pointer counts as empty. A non-null BSTR of zero length does not.
    /// </summary>
    internal static unsafe bool IsBstrEmpty(ATL.CComBSTR* self)
    {
        return *(char**)self == null;
    }

    internal static unsafe int CopyVariant(ATL.CComVariant* self, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)self, pSrc);
    }

    internal static unsafe void SetNilStringManager(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr)
    {
        *(ATL.IAtlStringMgr**)self = pMgr;
    }

    /// <summary>
    /// Only the leading 64-bit span value is copied.
    /// </summary>
    internal static unsafe ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span)
    {
        *(long*)self = *(long*)span;
        return self;
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    internal static unsafe CDumpContext* AssignDumpContext(CDumpContext* self, CDumpContext* dcSrc)
    {
        return self;
    }

    /// <summary>
    /// The source is read before it is cleared, so the handle survives even when self and h are the
    /// same object. Afterwards h is null and self owns the handle.
    /// </summary>
    internal static unsafe ATL.CHandle* TransferHandle(ATL.CHandle* self, ATL.CHandle* h)
    {
        void* handle = *(void**)h;
        *(void**)h = null;
        *(void**)self = handle;
        return self;
    }

    internal static unsafe void SetHandle(ATL.CHandle* self, void* h)
    {
        *(void**)self = h;
    }

    /// <summary>
    /// Ownership passes to the caller, and self is left null, so self no longer refers to the
    /// handle.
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
    /// ghz is registered through _atexit_m to run when the process exits.
    /// </summary>
    internal static unsafe void RegisterExitCallback()
    {
        _atexit_m(&ghz);
    }

    internal static unsafe ATL.IAtlStringMgr* GetStringManagerInterface(ATL.CAtlStringMgr* self)
    {
        return (ATL.IAtlStringMgr*)self;
    }

    /// <summary>
    /// Always returns true once gih has returned.
    /// </summary>
    internal static unsafe bool EnsureInitialized()
    {
        gih();
        return true;
    }

    /// <summary>
    /// axn is set only after gih returns, so an exception from gih leaves it unset.
    /// </summary>
    internal static unsafe void MarkInitialized()
    {
        gih();
        axn = true;
    }

    internal static unsafe bellerio.image_lock* AssignImageLock(bellerio.image_lock* self, bellerio.image_lock* other)
    {
        return self;
    }

    internal static unsafe bellerio.image_adjust* AssignImageAdjust(bellerio.image_adjust* self, bellerio.image_adjust* other)
    {
        return self;
    }

    internal static unsafe void SetExposureSettings(pcu.CPreviewAdjustmentManager* self, IBellerioImageAdjustment_ExposureSettings* pEA)
    {
        *(IBellerioImageAdjustment_ExposureSettings**)self = pEA;
    }

    /// <summary>
    /// The mutex is stored before it is locked, so ReleaseAutoLock unlocks the same mutex that was
    /// taken. Each acquire must be paired with exactly one release on the same lock object.
    /// </summary>
    internal static unsafe pcu.CPcuAutoLock* AcquireAutoLock(pcu.CPcuAutoLock* self, pcu.CPcuMutex* mtx)
    {
        *(pcu.CPcuMutex**)self = mtx;
        jma(mtx);
        return self;
    }

    /// <summary>
    /// Unlocks the mutex stored by AcquireAutoLock. self must have been set up by that call.
    /// </summary>
    internal static unsafe void ReleaseAutoLock(pcu.CPcuAutoLock* self)
    {
        jmb(*(pcu.CPcuMutex**)self);
    }

    /// <summary>
    /// The object is always destroyed. Bit 0 of flags also frees its memory. The returned pointer
    /// is the same address, which is no longer valid once bit 0 was set.
    /// </summary>
    internal static unsafe void* DestroyImageManager(pcu.CImageManager* self, uint flags)
    {
        ise(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Same flag rule as DestroyImageManager: bit 0 frees memory after destruction.
    /// </summary>
    internal static unsafe void* DestroyRomeFrame(pcu.CPCRomeFrame* self, uint flags)
    {
        gje(self);
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void ClearEf(std.ef* self)
    {
        gni(self, true, 0ul);
    }

    /// <summary>
    /// The address test skips copying an object onto itself. Without it the source could be changed
    /// while it is being read.
    /// </summary>
    internal static unsafe std.ef* AssignEf(std.ef* self, std.ef* _Right)
    {
        if (self != _Right)
        {
            gnh(self, _Right, 0ul, ulong.MaxValue);
        }
        return self;
    }

    internal static unsafe void ClearIy(Block24B* self)
    {
        gnv(self);
    }

    internal static unsafe void ClearIz(Block24D* self)
    {
        goe(self);
    }

    internal static unsafe void ClearJa(std.ja* self)
    {
        gon(self);
    }

    internal static unsafe void ClearJb(Block24E* self)
    {
        gos(self);
    }

    internal static unsafe void ClearJc(Block24A* self)
    {
        got(self);
    }

    internal static unsafe IBellerioImage* GetJgImage(Block16O* self)
    {
        return *(IBellerioImage**)self;
    }

    /// <summary>
    /// Unlike AssignEf, there is no self-check, and the result of gnh is returned directly.
    /// </summary>
    internal static unsafe std.ef* MoveEf(std.ef* self, std.ef* _Right)
    {
        return gnh(self, _Right, 0ul, ulong.MaxValue);
    }

    internal static unsafe std.jh* GetJhSelf(std.jh* self)
    {
        return self;
    }

    internal static unsafe void ReleaseJi(std.ji* self, std.jj* other)
    {
    }

    internal static unsafe std.jj* AssignJjFromJi(std.ji* self, std.jj* result)
    {
        return result;
    }

    internal static unsafe std.jj* AssignJj(std.jj* self, std.jj* result)
    {
        return result;
    }

    /// <summary>
    /// Copies the first pointer-sized field of self into result.
    /// </summary>
    internal static unsafe std.de* CopyIyToDe(Block24B* self, std.de* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.jx* GetJxSelf(std.jx* self)
    {
        return self;
    }

    internal static unsafe std.jz* AssignJzFromJy(std.jy* self, std.jz* result)
    {
        return result;
    }

    internal static unsafe std.jz* AssignJz(std.jz* self, std.jz* result)
    {
        return result;
    }

    internal static unsafe std.df* CopyIzToDf(Block24D* self, std.df* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.kc* GetKcSelf(std.kc* self)
    {
        return self;
    }

    internal static unsafe std.ke* AssignKeFromKd(std.kd* self, std.ke* result)
    {
        return result;
    }

    internal static unsafe std.ke* AssignKe(std.ke* self, std.ke* result)
    {
        return result;
    }

    internal static unsafe std.dg* CopyJaToDg(std.ja* self, std.dg* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static unsafe std.kh* GetKhSelf(std.kh* self)
    {
        return self;
    }

    internal static unsafe std.kj* AssignKjFromKi(std.ki* self, std.kj* result)
    {
        return result;
    }

    internal static unsafe std.kj* AssignKj(std.kj* self, std.kj* result)
    {
        return result;
    }

    internal static unsafe IBellerioImage* GetKmImage(std.km* self)
    {
        return *(IBellerioImage**)self;
    }

    internal static unsafe std.jj* GetJjSelf(std.jj* self)
    {
        return self;
    }

    internal static unsafe std.jj* AssignJjFromJh(std.jj* self, std.jh* _Right)
    {
        return self;
    }

    internal static unsafe void FreeJjBuffer(std.jj* self, sbyte* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.jh* AssignJhAllocator(std.jh* self, std.jh* _Al)
    {
        return self;
    }

    /// <summary>
    /// 461168601842738790 is ulong.MaxValue / 40 rounded down. This is the largest count of 40-byte
    /// elements whose byte size still fits in a ulong.
    /// </summary>
    internal static unsafe ulong GetIyMaxSize(Block24B* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.jz* GetJzSelf(std.jz* self)
    {
        return self;
    }

    internal static unsafe std.jz* AssignJzFromJx(std.jz* self, std.jx* _Right)
    {
        return self;
    }

    internal static unsafe pcu._filteriteminfo* AllocateFilterItems(std.jz* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 461168601842738790ul)
            {
                // Safe from wrap because of the limit above: 461168601842738790 * 40 =
                // 18446744073709551600 bytes.
                block = @new(_Count * 40ul);
            }
            if (block == null)
            {
                jyz();
                return null;
            }
        }
        return (pcu._filteriteminfo*)block;
    }

    /// <summary>
    /// _Count is not used. delete releases the whole block from its pointer alone.
    /// </summary>
    internal static unsafe void FreeFilterItems(std.jz* self, pcu._filteriteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.jx* AssignJxAllocator(std.jx* self, std.jx* _Al)
    {
        return self;
    }

    internal static unsafe ulong GetIzMaxSize(Block24D* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.ke* GetKeSelf(std.ke* self)
    {
        return self;
    }

    internal static unsafe std.ke* AssignKeFromKc(std.ke* self, std.kc* _Right)
    {
        return self;
    }

    internal static unsafe pcu._toningiteminfo* AllocateToningItems(std.ke* self, ulong _Count)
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
                jyz();
                return null;
            }
        }
        return (pcu._toningiteminfo*)block;
    }

    internal static unsafe void FreeToningItems(std.ke* self, pcu._toningiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.kc* AssignKcAllocator(std.kc* self, std.kc* _Al)
    {
        return self;
    }

    /// <summary>
    /// 1152921504606846975 is ulong.MaxValue / 16 rounded down, which is 2^60 - 1. This is the
    /// limit for 16-byte position elements.
    /// </summary>
    internal static unsafe ulong GetJaMaxSize(std.ja* self)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe void CopyPositions(std.ja* self, pcu._position* _First, pcu._position* _Last)
    {
    }

    internal static unsafe std.kj* GetKjSelf(std.kj* self)
    {
        return self;
    }

    internal static unsafe std.kj* AssignKjFromKh(std.kj* self, std.kh* _Right)
    {
        return self;
    }

    internal static unsafe pcu._position* AllocatePositions(std.kj* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            if (_Count <= 1152921504606846975ul)
            {
                // With the count capped at 2^60 - 1, the byte size is at most 2^64 - 16 and cannot
                // wrap.
                block = @new(_Count * 16ul);
            }
            if (block == null)
            {
                jyz();
                return null;
            }
        }
        return (pcu._position*)block;
    }

    internal static unsafe void FreePositions(std.kj* self, pcu._position* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.kh* AssignKhAllocator(std.kh* self, std.kh* _Al)
    {
        return self;
    }

    internal static unsafe std.kx* AssignKxFromKw(std.kw* self, std.kx* result)
    {
        return result;
    }

    internal static unsafe void FreeWbItems(std.kx* self, pcu._wbiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.lb* AssignLbFromLa(std.la* self, std.lb* result)
    {
        return result;
    }

    internal static unsafe void FreeAdlItems(std.lb* self, pcu._adliteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Only the element pointer is stored. _Pvector is not used.
    /// </summary>
    internal static unsafe std.de* InitDeFromFilter(std.de* self, pcu._filteriteminfo* _Parg, std._Container_base0* _Pvector)
    {
        *(pcu._filteriteminfo**)self = _Parg;
        return self;
    }

    internal static unsafe std.df* InitDfFromToning(std.df* self, pcu._toningiteminfo* _Parg, std._Container_base0* _Pvector)
    {
        *(pcu._toningiteminfo**)self = _Parg;
        return self;
    }

    internal static unsafe std.dg* InitDgFromPosition(std.dg* self, pcu._position* _Parg, std._Container_base0* _Pvector)
    {
        *(pcu._position**)self = _Parg;
        return self;
    }

    /// <summary>
    /// This maximum is one below ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong GetEfMaxSize(std.ef* self)
    {
        return 18446744073709551614ul;
    }

    internal static unsafe std.jh* AssignJhFromJh(std.jh* self, std.jh* result)
    {
        return result;
    }

    internal static unsafe std.jh* MoveJh(std.jh* self, std.jh* other)
    {
        return self;
    }

    internal static unsafe void FreeJhBuffer(std.jh* self, sbyte* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.jp* MoveJp(std.jp* self, std.jp* other)
    {
        return self;
    }

    internal static unsafe std.jx* AssignJx(std.jx* self, std.jx* result)
    {
        return result;
    }

    internal static unsafe std.jx* MoveJx(std.jx* self, std.jx* other)
    {
        return self;
    }

    internal static unsafe void FreeJxFilterItems(std.jx* self, pcu._filteriteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe pcu._filteriteminfo* AllocateJxFilterItems(std.jx* self, ulong _Count)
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
                jyz();
                return null;
            }
        }
        return (pcu._filteriteminfo*)block;
    }

    internal static unsafe ulong GetJzMaxSize(std.jz* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.kc* AssignKc(std.kc* self, std.kc* result)
    {
        return result;
    }

    internal static unsafe std.kc* MoveKc(std.kc* self, std.kc* other)
    {
        return self;
    }

    internal static unsafe void FreeKcToningItems(std.kc* self, pcu._toningiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe pcu._toningiteminfo* AllocateKcToningItems(std.kc* self, ulong _Count)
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
                jyz();
                return null;
            }
        }
        return (pcu._toningiteminfo*)block;
    }

    internal static unsafe ulong GetKeMaxSize(std.ke* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe std.kh* AssignKh(std.kh* self, std.kh* result)
    {
        return result;
    }

    internal static unsafe std.kh* MoveKh(std.kh* self, std.kh* other)
    {
        return self;
    }

    internal static unsafe void FreeKhPositions(std.kh* self, pcu._position* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe pcu._position* AllocateKhPositions(std.kh* self, ulong _Count)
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
                jyz();
                return null;
            }
        }
        return (pcu._position*)block;
    }

    internal static unsafe ulong GetKjMaxSize(std.kj* self)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe void FreeLeWbItems(std.le* self, pcu._wbiteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.kx* GetKxSelf(std.kx* self)
    {
        return self;
    }

    internal static unsafe void FreeLfAdlItems(std.lf* self, pcu._adliteminfo* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    internal static unsafe std.lb* GetLbSelf(std.lb* self)
    {
        return self;
    }

    /// <summary>
    /// Elements are one byte each, so the count is the byte size and needs no limit check. A zero
    /// count still returns null without allocating.
    /// </summary>
    internal static unsafe sbyte* AllocateJjBytes(std.jj* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            block = @new(_Count);
            if (block == null)
            {
                jyz();
                return null;
            }
        }
        return (sbyte*)block;
    }

    internal static unsafe ulong GetJjMaxSize(std.jj* self)
    {
        return ulong.MaxValue;
    }

    internal static unsafe ulong GetJxAllocatorSize(std.jx* _Al)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetKcAllocatorSize(std.kc* _Al)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetKhAllocatorSize(std.kh* _Al)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe std.le* GetLeSelf(std.le* self)
    {
        return self;
    }

    internal static unsafe std.lf* GetLfSelf(std.lf* self)
    {
        return self;
    }

    internal static unsafe sbyte* AllocateJhBytes(std.jh* self, ulong _Count)
    {
        void* block = null;
        if (_Count != 0ul)
        {
            block = @new(_Count);
            if (block == null)
            {
                jyz();
                return null;
            }
        }
        return (sbyte*)block;
    }

    internal static unsafe ulong GetJhMaxSize(std.jh* _Al)
    {
        return ulong.MaxValue;
    }

    internal static unsafe ulong GetJxMaxSize(std.jx* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetKcMaxSize(std.kc* self)
    {
        return 461168601842738790ul;
    }

    internal static unsafe ulong GetKhMaxSize(std.kh* self)
    {
        return 1152921504606846975ul;
    }

    internal static unsafe ulong GetJhMaxSizeAlt(std.jh* self)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// The headroom is tested before adding, so the sum never wraps. On failure *ptResult keeps its
    /// old value.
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
    /// A zero left operand returns early, both because the product is 0 and because the overflow
    /// test divides by tLeft.
    /// </summary>
    internal static unsafe int MultiplyUInt64Checked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (tLeft == 0ul)
        {
            *ptResult = 0ul;
            return 0;
        }
        // Dividing instead of multiplying keeps the test itself from overflowing. For example,
        // tLeft = 2 and tRight = 2^63 gives ulong.MaxValue / 2 = 2^63 - 1 < 2^63, so it fails.
        if (ulong.MaxValue / tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft * tRight;
        return 0;
    }

    /// <summary>
    /// The sum is rejected only when it would pass int.MaxValue. *ptResult is written only on
    /// success.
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

    internal static unsafe void ReleaseHoStorage(ATL.ho* self)
    {
        gmu(self);
    }

    /// <summary>
    /// nAlign must be a power of two for the mask to work. For example, n = 13 with nAlign = 8
    /// gives (13 + 7) &amp; ~7 = 16. An n that is already a multiple stays the same.
    /// </summary>
    internal static int AlignUp(int n, uint nAlign)
    {
        return (n + (int)nAlign - 1) & ~((int)nAlign - 1);
    }

    /// <summary>
    /// Same headroom test as the 64-bit add. A failed add leaves *ptResult unchanged.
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
    /// _Right is ignored. The result only reports whether the stored pointer is non-null.
    /// </summary>
    internal static unsafe bool IsNjNotEqual(Block16K* _Left, void* _Right)
    {
        return *(void**)_Left != null;
    }

    internal static unsafe bool NeverEqualJj(std.jj* _Left, std.jj* _Right)
    {
        return false;
    }

    /// <summary>
    /// constructed becomes true only after the store completes. If the store throws, the finally
    /// block runs the placement delete, which does nothing. A null _Ptr skips the store but still
    /// counts as constructed.
    /// </summary>
    internal static unsafe void CopyPointerRange(std.jj* self, sbyte** _Ptr, sbyte** value)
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

    internal static unsafe void ReleasePointerRange(std.jj* self, sbyte** _Ptr)
    {
    }

    internal static unsafe sbyte* IdentityPointer(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe void DestroyPositions(pcu._position* _First, pcu._position* _Last, std.kj* _Al)
    {
    }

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
                jyz();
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
                jyz();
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
                jyz();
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
                jyz();
                return null;
            }
        }
        return (sbyte*)block;
    }

    /// <summary>
    /// _Right is ignored. The result is true only when the stored pointer is null.
    /// </summary>
    internal static unsafe bool IsNjEmpty(Block16K* _Left, void* _Right)
    {
        return *(void**)_Left == null;
    }

    /// <summary>
    /// Always true, so memory obtained through one of these allocators may be released through
    /// another.
    /// </summary>
    internal static unsafe bool AlwaysEqualJj(std.jj* _Left, std.jj* _Right)
    {
        return true;
    }

    internal static unsafe bool AlwaysEqualJh(std.jh* _Left, std.jh* _Right)
    {
        return true;
    }

    internal static unsafe sbyte** IdentitySbytePointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void CopyJhPointerRange(std.jh* _Al, sbyte** _Ptr, sbyte** value)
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

    internal static unsafe void ReleaseJhPointerRange(std.jh* _Al, sbyte** _Ptr)
    {
    }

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

    internal static unsafe void DestroyPositionsTagged(pcu._position* _First, pcu._position* _Last, std.kj* _Al, std._Nonscalar_ptr_iterator_tag tag)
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

    internal static unsafe CBitmap* GetNjBitmap(Block16K* self)
    {
        return *(CBitmap**)self;
    }

    internal static unsafe CBitmap* GetNlBitmap(std.nl* self)
    {
        return *(CBitmap**)self;
    }

    internal static unsafe pcu._filteriteminfo* IdentityFilterItem(pcu._filteriteminfo* _Src)
    {
        return _Src;
    }
}
