/*
 * Holds the low-level helpers behind the picture-control code. Three lookups turn a base id into a
 * picture control type, and a stored white balance value into a method and a temperature; a reset
 * puts a preview adjustment manager back to its neutral settings. The rest is element plumbing for
 * four kinds of 40-byte items: filter, toning, _wbiteminfo and _adliteminfo. Vectors and iterators
 * are read as raw memory, with the first eight bytes holding the address of the first item and
 * positions stepped 40 bytes apart. Allocators cap the count, request count × 40 bytes from @new
 * and send failure to ThrowBadAlloc. Construct helpers copy one item into given storage and hand
 * that storage to delete if the copy throws, while move and copy helpers build a default iterator
 * tag and forward to their tagged versions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;

internal partial class Module1
{
	/// <summary>
	/// Maps a base id to a picture control type through nested comparisons. These split the range
	/// at 654 and 981 before testing exact values. Ten ids (1, 20, 195, 214, 654, 962, 981, 1158,
	/// 1223, 1613) get their own type, and every other id, zero and negatives included, keeps
	/// standard. Example: 1223 fails &lt;= 654 and &lt;= 981, is not 1158, then matches 1223 and
	/// gives cyanotype. Another: 700 passes &lt;= 981 but is neither 962 nor 981, so it stays
	/// standard.
	/// </summary>
	internal static bellerio.picture_control_defs.picture_control_id_type PictureControlIdFromBaseId(int baseID)
	{
		// Default for any id that none of the exact tests below match.
		bellerio.picture_control_defs.picture_control_id_type result = bellerio.picture_control_defs.picture_control_id_type.standard;
		if (baseID <= 654)
		{
			// Ids from 215 through 653 skip this block and, not being 654, fall out with standard.
			if (baseID <= 214)
			{
				if (baseID != 1)
				{
					if (baseID != 20)
					{
						if (baseID != 195)
						{
							if (baseID == 214)
							{
								result = bellerio.picture_control_defs.picture_control_id_type.marine;
							}
						}
						else
						{
							result = bellerio.picture_control_defs.picture_control_id_type.portrait;
						}
					}
					else
					{
						result = bellerio.picture_control_defs.picture_control_id_type.neutral_bw;
					}
				}
				else
				{
					result = bellerio.picture_control_defs.picture_control_id_type.neutral;
				}
			}
			else if (baseID == 654)
			{
				result = bellerio.picture_control_defs.picture_control_id_type.flat;
			}
		}
		else if (baseID <= 981)
		{
			if (baseID != 962)
			{
				if (baseID == 981)
				{
					result = bellerio.picture_control_defs.picture_control_id_type.sepia;
				}
			}
			else
			{
				result = bellerio.picture_control_defs.picture_control_id_type.muted;
			}
		}
		else if (baseID != 1158)
		{
			// Reached for ids above 981 other than 1158 (which takes the else branch below); only
			// 1223 and 1613 match, so 2000 stays standard.
			if (baseID != 1223)
			{
				if (baseID == 1613)
				{
					result = bellerio.picture_control_defs.picture_control_id_type.dark_yellow;
				}
			}
			else
			{
				result = bellerio.picture_control_defs.picture_control_id_type.cyanotype;
			}
		}
		else
		{
			result = bellerio.picture_control_defs.picture_control_id_type.blue_green;
		}
		// Single exit point, so every path returns whatever result holds at this moment.
		return result;
	}

	/// <summary>
	/// Reads the first four bytes of the manager as an int, and only the exact value 1 counts as
	/// enabled, so 0, 2 or -1 all return false. The U1 marshaling makes the bool one byte wide when
	/// it crosses into native code.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsManagerEnabled(pcu.CPicConManager* c)
	{
		return *(int*)c == 1;
	}

	/// <summary>
	/// Treats the first eight bytes of the vector as the address of its first item and steps 40
	/// bytes per position, so position 3 lands 120 bytes past the start. _Pos is used as given, so
	/// callers must keep it below the item count.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* FilterItemAt(std.FilterItemVector* c, ulong _Pos)
	{
		return (pcu._filteriteminfo*)(*(long*)c + (long)(_Pos * 40UL));
	}

	/// <summary>
	/// Toning items use the same addressing and the same 40-byte stride as FilterItemAt; position 0
	/// is the vector's stored start address itself.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* ToningItemAt(std.ToningItemVector* c, ulong _Pos)
	{
		return (pcu._toningiteminfo*)(*(long*)c + (long)(_Pos * 40UL));
	}

	/// <summary>
	/// Empty body: neither argument is read, so calling it has no effect on the vector or
	/// allocator.
	/// </summary>
	internal unsafe static void ResetFilterAllocator(std.FilterVectorValue* c, std.FilterAllocator* A_0)
	{
	}

	/// <summary>
	/// Also empty, the toning counterpart of ResetFilterAllocator.
	/// </summary>
	internal unsafe static void ResetToningAllocator(std.ToningVectorValue* c, std.ToningAllocator* A_0)
	{
	}

	/// <summary>
	/// Constant false, the mirror of FilterAllocatorEqual's constant true, so any two filter
	/// allocators are treated as interchangeable and neither pointer is read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool FilterAllocatorNotEqual(std.FilterAllocator* _Left, std.FilterAllocator* _Right)
	{
		return false;
	}

	/// <summary>
	/// Builds a default-constructed iterator tag and forwards _First, _Count and _Al to
	/// DefaultFillFilterItemsTagged with 0 as the extra argument; the work and any result happen
	/// there.
	/// </summary>
	internal unsafe static void DefaultFillFilterItems(pcu._filteriteminfo* _First, ulong _Count, std.FilterAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		Module1.DefaultFillFilterItemsTagged(_First, _Count, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Constant false, matching the constant true of ToningAllocatorEqual; the pointers are never
	/// dereferenced, so null is accepted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ToningAllocatorNotEqual(std.ToningAllocator* _Left, std.ToningAllocator* _Right)
	{
		return false;
	}

	/// <summary>
	/// Toning counterpart of DefaultFillFilterItems: same 0 argument and default tag, forwarded to
	/// DefaultFillToningItemsTagged.
	/// </summary>
	internal unsafe static void DefaultFillToningItems(pcu._toningiteminfo* _First, ulong _Count, std.ToningAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		Module1.DefaultFillToningItemsTagged(_First, _Count, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Constant true whatever is passed; neither pointer is read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool FilterAllocatorEqual(std.FilterAllocator* _Left, std.FilterAllocator* _Right)
	{
		return true;
	}

	/// <summary>
	/// Forwards to UninitCopyFilterItemsTagged with a default tag and returns that method's pointer
	/// unchanged. CopyFilterItemsForward makes the identical call, so the two can be swapped.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* UninitCopyFilterItems(pcu._filteriteminfo* _First, pcu._filteriteminfo* _Last, pcu._filteriteminfo* _Dest, std.FilterAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.UninitCopyFilterItemsTagged(_First, _Last, _Dest, _Al, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Ignores its argument and returns null for every input.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* NullFilterItem(pcu._filteriteminfo* A_0)
	{
		return null;
	}

	/// <summary>
	/// Constant true, like FilterAllocatorEqual; neither pointer is dereferenced.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ToningAllocatorEqual(std.ToningAllocator* _Left, std.ToningAllocator* _Right)
	{
		return true;
	}

	/// <summary>
	/// Toning version of UninitCopyFilterItems; CopyToningItemsForward makes exactly the same call
	/// to UninitCopyToningItemsTagged.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* UninitCopyToningItems(pcu._toningiteminfo* _First, pcu._toningiteminfo* _Last, pcu._toningiteminfo* _Dest, std.ToningAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.UninitCopyToningItemsTagged(_First, _Last, _Dest, _Al, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Returns null whatever pointer is passed, null included.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* NullToningItem(pcu._toningiteminfo* A_0)
	{
		return null;
	}

	/// <summary>
	/// Passes _First, _Last, _Dest and _Al through unchanged to MoveFilterItemsTagged, adding 0 and
	/// a default tag; MoveFilterItemsForward makes the same call.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* MoveFilterItems(pcu._filteriteminfo* _First, pcu._filteriteminfo* _Last, pcu._filteriteminfo* _Dest, std.FilterAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveFilterItemsTagged(_First, _Last, _Dest, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Toning form of MoveFilterItems, forwarding to MoveToningItemsTagged with the same 0 and
	/// default tag.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* MoveToningItems(pcu._toningiteminfo* _First, pcu._toningiteminfo* _Last, pcu._toningiteminfo* _Dest, std.ToningAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveToningItemsTagged(_First, _Last, _Dest, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Reinterprets the FilterAllocator pointer as a FilterItemAllocator and releases _Ptr through
	/// ReleaseFilterItems; DeallocateFilterBuffer reaches the same call without the cast.
	/// </summary>
	internal unsafe static void DeallocateFilterItems(std.FilterAllocator* c, pcu._filteriteminfo* _Ptr)
	{
		Module1.ReleaseFilterItems((std.FilterItemAllocator*)c, _Ptr);
	}

	/// <summary>
	/// Toning version: casts to ToningItemAllocator and releases through ReleaseToningItems.
	/// </summary>
	internal unsafe static void DeallocateToningItems(std.ToningAllocator* c, pcu._toningiteminfo* _Ptr)
	{
		Module1.ReleaseToningItems((std.ToningItemAllocator*)c, _Ptr);
	}

	/// <summary>
	/// Constant true; both allocator arguments are ignored.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool FilterVectorAllocEqual(std.FilterItemAllocator* A_0, std.FilterItemAllocator* A_1)
	{
		return true;
	}

	/// <summary>
	/// Forwards to UninitCopyFilterItemsTagged, the same target as UninitCopyFilterItems, so its
	/// result is identical for the same arguments.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* CopyFilterItemsForward(pcu._filteriteminfo* _First, pcu._filteriteminfo* _Last, pcu._filteriteminfo* _Dest, std.FilterAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.UninitCopyFilterItemsTagged(_First, _Last, _Dest, _Al, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Constant true; neither argument is read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ToningVectorAllocEqual(std.ToningItemAllocator* A_0, std.ToningItemAllocator* A_1)
	{
		return true;
	}

	/// <summary>
	/// Same call as UninitCopyToningItems, into UninitCopyToningItemsTagged with a default tag.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* CopyToningItemsForward(pcu._toningiteminfo* _First, pcu._toningiteminfo* _Last, pcu._toningiteminfo* _Dest, std.ToningAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.UninitCopyToningItemsTagged(_First, _Last, _Dest, _Al, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Same call as MoveFilterItems, into MoveFilterItemsTagged with 0 and a default tag.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* MoveFilterItemsForward(pcu._filteriteminfo* _First, pcu._filteriteminfo* _Last, pcu._filteriteminfo* _Dest, std.FilterAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveFilterItemsTagged(_First, _Last, _Dest, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Same call as MoveToningItems, into MoveToningItemsTagged with 0 and a default tag.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* MoveToningItemsForward(pcu._toningiteminfo* _First, pcu._toningiteminfo* _Last, pcu._toningiteminfo* _Dest, std.ToningAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveToningItemsTagged(_First, _Last, _Dest, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Releases _Ptr through ReleaseFilterItems with the allocator exactly as given.
	/// </summary>
	internal unsafe static void DeallocateFilterBuffer(std.FilterItemAllocator* _Al, pcu._filteriteminfo* _Ptr)
	{
		Module1.ReleaseFilterItems(_Al, _Ptr);
	}

	/// <summary>
	/// Releases _Ptr through ReleaseToningItems with the allocator as given.
	/// </summary>
	internal unsafe static void DeallocateToningBuffer(std.ToningItemAllocator* _Al, pcu._toningiteminfo* _Ptr)
	{
		Module1.ReleaseToningItems(_Al, _Ptr);
	}

	/// <summary>
	/// Copy-constructs the item at h into the storage at _Ptr through CopyConstructFilterItem. A
	/// null _Ptr sets the flag and does nothing, so nothing is built and nothing is released. If
	/// the copy throws, the flag stays false and the finally block passes the saved address to
	/// delete before the exception continues outward. The allocator c is not read.
	/// </summary>
	internal unsafe static void ConstructFilterItem2(std.FilterAllocator* c, pcu._filteriteminfo* _Ptr, pcu._filteriteminfo* h)
	{
		// Saved before the try so the finally block can hand the same address to delete.
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructFilterItem(_Ptr, h);
				// Set only after CopyConstructFilterItem returns, so an exception is the one way
				// the flag stays false.
				flag = true;
			}
		}
		finally
		{
			// True only when the copy threw; after delete returns, the exception keeps propagating
			// to the caller.
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Toning copy of ConstructFilterItem2: null _Ptr is skipped, and _Ptr is released through
	/// delete if CopyConstructToningItem throws.
	/// </summary>
	internal unsafe static void ConstructToningItem2(std.ToningAllocator* c, pcu._toningiteminfo* _Ptr, pcu._toningiteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructToningItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Same body as ConstructFilterItem2: guarded copy into _Ptr, null skipped, release on
	/// exception, allocator unused.
	/// </summary>
	internal unsafe static void ConstructFilterItemGuarded(std.FilterAllocator* c, pcu._filteriteminfo* _Ptr, pcu._filteriteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructFilterItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Same body as ConstructToningItem2.
	/// </summary>
	internal unsafe static void ConstructToningItemGuarded(std.ToningAllocator* c, pcu._toningiteminfo* _Ptr, pcu._toningiteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructToningItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged, null included.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* FilterItemIdentity(pcu._filteriteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded copy like ConstructFilterItem2 but taking the item allocator type; the source item
	/// is the parameter named c, and _Al is not read.
	/// </summary>
	internal unsafe static void ConstructFilterItemFromPtr(std.FilterItemAllocator* _Al, pcu._filteriteminfo* _Ptr, pcu._filteriteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructFilterItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* ToningItemIdentity2(pcu._toningiteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded toning copy; source is c, _Al unused, _Ptr released if CopyConstructToningItem
	/// throws.
	/// </summary>
	internal unsafe static void ConstructToningItemFromPtr(std.ToningItemAllocator* _Al, pcu._toningiteminfo* _Ptr, pcu._toningiteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructToningItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._filteriteminfo* FilterItemIdentityRef(pcu._filteriteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same body as ConstructFilterItemFromPtr.
	/// </summary>
	internal unsafe static void ConstructFilterItemFromPtrB(std.FilterItemAllocator* _Al, pcu._filteriteminfo* _Ptr, pcu._filteriteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructFilterItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._toningiteminfo* ToningItemIdentityRef(pcu._toningiteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same body as ConstructToningItemFromPtr.
	/// </summary>
	internal unsafe static void ConstructToningItemFromPtrB(std.ToningItemAllocator* _Al, pcu._toningiteminfo* _Ptr, pcu._toningiteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructToningItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Despite its name, it makes no retry: one copy attempt, with the same null skip and release
	/// on exception as ConstructFilterItem2.
	/// </summary>
	internal unsafe static void ConstructFilterItemRetry(std.FilterItemAllocator* c, pcu._filteriteminfo* _Ptr, pcu._filteriteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructFilterItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Single guarded toning copy, same rules as ConstructToningItem2.
	/// </summary>
	internal unsafe static void ConstructToningItemRetry(std.ToningItemAllocator* c, pcu._toningiteminfo* _Ptr, pcu._toningiteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructToningItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Same body as ConstructFilterItemRetry.
	/// </summary>
	internal unsafe static void ConstructFilterItemRetryB(std.FilterItemAllocator* c, pcu._filteriteminfo* _Ptr, pcu._filteriteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructFilterItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Same body as ConstructToningItemRetry.
	/// </summary>
	internal unsafe static void ConstructToningItemRetryB(std.ToningItemAllocator* c, pcu._toningiteminfo* _Ptr, pcu._toningiteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructToningItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Hands _atexit_m a function pointer to ExitHandler3; this method never calls the handler
	/// itself.
	/// </summary>
	internal unsafe static void RegisterExitHandler3()
	{
		Module1._atexit_m((delegate*<void>)(&Module1.ExitHandler3));
	}

	/// <summary>
	/// moduleInitialized is set only after InitializeModuleCore returns, so an exception from the
	/// core leaves the flag false.
	/// </summary>
	internal unsafe static void InitializeModule()
	{
		Module1.InitializeModuleCore();
		Module1.moduleInitialized = true;
	}

	internal unsafe static void ResetPreviewAdjustments(pcu.CPreviewAdjustmentManager* c)
	{
		// Back to the image as shot: no exposure change, the white balance as shot (0) at its
		// temperature, Active D-Lighting unchanged (0), no turn. White balance and Active
		// D-Lighting apply once enabled; exposure and rotation are on.
		c->ExposureEnabled = 1;
		c->Exposure = 0.0;
		c->WhiteBalanceEnabled = 0;
		c->WhiteBalanceType = 0;
		// Value 0 maps to temp4500k in WbTemperatureFromValue, and Kelvin converts that into the
		// stored temperature; WbTemperatureFromValue does not read c.
		c->WhiteBalanceTemperature = Module1.Kelvin(Module1.WbTemperatureFromValue(c, 0));
		c->WhiteBalanceTint = 0.0;
		c->ADLEnabled = 0;
		c->ADL = 0;
		c->RotationEnabled = 1;
		c->Rotation = 0;
	}

	/// <summary>
	/// Values 2 through 12 all share preset, and 0, 1 and 13 to 16 each have their own method.
	/// Every value outside 0 to 16, such as 17 or -1, falls through the switch and keeps manual.
	/// The manager pointer is not read.
	/// </summary>
	internal unsafe static bellerio.wb_adjustment_definitions.method_type WbMethodFromValue(pcu.CPreviewAdjustmentManager* c, int val)
	{
		bellerio.wb_adjustment_definitions.method_type result = bellerio.wb_adjustment_definitions.method_type.manual;
		switch (val)
		{
		case 0:
			result = bellerio.wb_adjustment_definitions.method_type.uc;
			break;
		case 1:
			result = bellerio.wb_adjustment_definitions.method_type.wizard;
			break;
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
		case 12:
			result = bellerio.wb_adjustment_definitions.method_type.preset;
			break;
		case 13:
			result = bellerio.wb_adjustment_definitions.method_type.direct;
			break;
		case 14:
			result = bellerio.wb_adjustment_definitions.method_type.speed;
			break;
		case 15:
			result = bellerio.wb_adjustment_definitions.method_type.legacy;
			break;
		case 16:
			result = bellerio.wb_adjustment_definitions.method_type.standard;
			break;
		}
		return result;
	}

	/// <summary>
	/// Preset values 2 to 12 get temperatures rising from temp3600k at 2 to temp6400k at 12. Values
	/// 0, 1, 3, 13, 15 and 16 share temp4500k. Value 14 and every value outside 0 to 16 keep
	/// temp3500k. ResetPreviewAdjustments relies on 0 giving temp4500k.
	/// </summary>
	internal unsafe static bellerio.wb_adjustment_definitions.temperature_type WbTemperatureFromValue(pcu.CPreviewAdjustmentManager* c, int val)
	{
		bellerio.wb_adjustment_definitions.temperature_type result = bellerio.wb_adjustment_definitions.temperature_type.temp3500k;
		switch (val)
		{
		case 0:
		case 1:
		case 3:
		case 13:
		case 15:
		case 16:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp4500k;
			break;
		case 2:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp3600k;
			break;
		case 4:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp4600k;
			break;
		case 5:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp4700k;
			break;
		case 6:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp5100k;
			break;
		case 7:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp5500k;
			break;
		case 8:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp6000k;
			break;
		case 9:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp6100k;
			break;
		case 10:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp6200k;
			break;
		case 11:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp6300k;
			break;
		case 12:
			result = bellerio.wb_adjustment_definitions.temperature_type.temp6400k;
			break;
		}
		return result;
	}

	/// <summary>
	/// Copies the vector's first eight bytes, the address of its first item, into the iterator h
	/// and returns h, so h starts at the first item.
	/// </summary>
	internal unsafe static std.AdjIterator* CopyIteratorToFilterAdj(std.AdlItemVector* c, std.AdjIterator* h)
	{
		*(long*)h = *(long*)c;
		return h;
	}

	/// <summary>
	/// Returns the address held in the iterator as an item pointer; no check is made, so it is only
	/// meaningful while the iterator points inside the vector.
	/// </summary>
	internal unsafe static pcu._adliteminfo* DerefAdjIterator(std.AdjIterator* c)
	{
		return (pcu._adliteminfo*)(*(long*)c);
	}

	/// <summary>
	/// Iterators differ exactly when their stored addresses differ; the items themselves are not
	/// compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AdjIteratorNotEqual(std.AdjConstIterator* c, std.AdjConstIterator* _Right)
	{
		return *(long*)c != *(long*)_Right;
	}

	/// <summary>
	/// Positions h at the first _wbiteminfo by copying the vector's leading address, then returns
	/// h.
	/// </summary>
	internal unsafe static std.WbConstIterator* CopyIteratorToWb(std.WbItemVector* c, std.WbConstIterator* h)
	{
		*(long*)h = *(long*)c;
		return h;
	}

	/// <summary>
	/// No effect; both item pointers are ignored.
	/// </summary>
	internal unsafe static void ResetWbAllocator(std.WbItemVector* c, pcu._wbiteminfo* A_0, pcu._wbiteminfo* A_1)
	{
	}

	/// <summary>
	/// Returns h and ignores c.
	/// </summary>
	internal unsafe static std.WbAllocator* WbAllocatorIdentity(std.WbAllocator* c, std.WbAllocator* h)
	{
		return h;
	}

	/// <summary>
	/// Same as CopyIteratorToFilterAdj, but filling a const iterator.
	/// </summary>
	internal unsafe static std.AdjConstIterator* CopyIteratorToAdjAlt(std.AdlItemVector* c, std.AdjConstIterator* h)
	{
		*(long*)h = *(long*)c;
		return h;
	}

	/// <summary>
	/// No effect; both item pointers are ignored.
	/// </summary>
	internal unsafe static void ResetAdjAllocator(std.AdlItemVector* c, pcu._adliteminfo* A_0, pcu._adliteminfo* A_1)
	{
	}

	/// <summary>
	/// Returns h unchanged; c is not read.
	/// </summary>
	internal unsafe static std.AdjAllocator* AdjAllocatorIdentity(std.AdjAllocator* c, std.AdjAllocator* h)
	{
		return h;
	}

	/// <summary>
	/// Stores _Parg as the iterator's address. _Pvector is not recorded, so the iterator keeps no
	/// link back to its vector.
	/// </summary>
	internal unsafe static std.AdjIterator* InitAdjIterator(std.AdjIterator* c, pcu._adliteminfo* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)c = (long)_Parg;
		return c;
	}

	/// <summary>
	/// Same read as DerefAdjIterator: the stored address, unchecked.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjIteratorTarget(std.AdjIterator* c)
	{
		return (pcu._adliteminfo*)(*(long*)c);
	}

	/// <summary>
	/// Steps one item forward by adding the 40-byte item size, e.g. from address 1000 to 1040; the
	/// end of the vector is not checked.
	/// </summary>
	internal unsafe static std.AdjIterator* AdvanceAdjIterator(std.AdjIterator* c)
	{
		*(long*)c += 40L;
		return c;
	}

	/// <summary>
	/// Equal exactly when both hold the same address; the opposite of AdjIteratorNotEqual.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AdjIteratorEqual(std.AdjConstIterator* c, std.AdjConstIterator* _Right)
	{
		return *(long*)c == *(long*)_Right;
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjItemIdentity(pcu._adliteminfo* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Fixed item-count cap. 461168601842738790 × 40 = 18446744073709551600, just under 2^64, so
	/// any count up to the cap gives a byte size that does not wrap in the allocators' _Count * 40.
	/// </summary>
	internal unsafe static ulong WbMaxSize(std.WbItemVector* c)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Returns c; _Right is ignored, so the rebound allocator is the same object.
	/// </summary>
	internal unsafe static std.WbAllocator* WbAllocRebind(std.WbAllocator* c, std.WbItemAllocator* _Right)
	{
		return c;
	}

	/// <summary>
	/// A zero count returns null without allocating. A count above the cap, or a failed allocation,
	/// calls ThrowBadAlloc and then returns null, so a caller gets null in all three cases.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* AllocateWbItems(std.WbAllocator* c, ulong _Count)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			// Example: a count of 3 requests 120 bytes from @new, while a count one above the cap
			// skips @new and leaves ptr null.
			if (461168601842738790UL >= _Count)
			{
				ptr = Module1.@new(_Count * 40UL);
			}
			// Also reached when the cap check failed, because ptr is still null then. Both cases
			// call ThrowBadAlloc and return null.
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		// A zero count arrives here with ptr still null, so zero returns null with no allocation
		// and no ThrowBadAlloc.
		return (pcu._wbiteminfo*)ptr;
	}

	/// <summary>
	/// Returns c; _Al is ignored.
	/// </summary>
	internal unsafe static std.WbItemAllocator* WbAllocIdentity(std.WbItemAllocator* c, std.WbItemAllocator* _Al)
	{
		return c;
	}

	/// <summary>
	/// Same cap as WbMaxSize, applied to _adliteminfo vectors.
	/// </summary>
	internal unsafe static ulong AdjMaxSize(std.AdlItemVector* c)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Returns c; _Right is ignored.
	/// </summary>
	internal unsafe static std.AdjAllocator* AdjAllocRebind(std.AdjAllocator* c, std.AdjItemAllocator* _Right)
	{
		return c;
	}

	/// <summary>
	/// Same rules as AllocateWbItems: zero gives null with no allocation, and a count over the cap
	/// or a failed allocation calls ThrowBadAlloc and returns null.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AllocateAdjItems(std.AdjAllocator* c, ulong _Count)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			if (461168601842738790UL >= _Count)
			{
				// The cap check just above keeps _Count * 40 from wrapping before @new sees it.
				ptr = Module1.@new(_Count * 40UL);
			}
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (pcu._adliteminfo*)ptr;
	}

	/// <summary>
	/// Returns c; _Al is ignored.
	/// </summary>
	internal unsafe static std.AdjItemAllocator* AdjAllocIdentity(std.AdjItemAllocator* c, std.AdjItemAllocator* _Al)
	{
		return c;
	}

	/// <summary>
	/// Const-iterator form of InitAdjIterator: stores _Parg and ignores _Pvector.
	/// </summary>
	internal unsafe static std.AdjConstIterator* InitAdjIteratorB(std.AdjConstIterator* c, pcu._adliteminfo* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)c = (long)_Parg;
		return c;
	}

	/// <summary>
	/// Returns the stored address, unchecked.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjIteratorTargetB(std.AdjConstIterator* c)
	{
		return (pcu._adliteminfo*)(*(long*)c);
	}

	/// <summary>
	/// Adds 40 bytes, one item, to the stored address with no end check.
	/// </summary>
	internal unsafe static std.AdjConstIterator* AdvanceAdjIteratorB(std.AdjConstIterator* c)
	{
		*(long*)c += 40L;
		return c;
	}

	/// <summary>
	/// No effect on either iterator.
	/// </summary>
	internal unsafe static void ResetAdjIterator(std.AdjConstIterator* c, std.AdjConstIterator* A_0)
	{
	}

	/// <summary>
	/// Stores _Parg as the iterator's address; _Pvector is not recorded.
	/// </summary>
	internal unsafe static std.WbConstIterator* InitWbIterator(std.WbConstIterator* c, pcu._wbiteminfo* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)c = (long)_Parg;
		return c;
	}

	/// <summary>
	/// Returns h; c is not read.
	/// </summary>
	internal unsafe static std.WbItemAllocator* WbAllocIdentityB(std.WbItemAllocator* c, std.WbItemAllocator* h)
	{
		return h;
	}

	/// <summary>
	/// Marked SpecialName; returns c without reading A_0, so the target allocator is left as it
	/// was.
	/// </summary>
	[SpecialName]
	internal unsafe static std.WbItemAllocator* WbAllocAssign(std.WbItemAllocator* c, std.WbItemAllocator* A_0)
	{
		return c;
	}

	/// <summary>
	/// Same zero, cap and failure handling as AllocateWbItems, taking the item allocator type; c is
	/// not read.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* AllocateWbItemsB(std.WbItemAllocator* c, ulong _Count)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			if (461168601842738790UL >= _Count)
			{
				ptr = Module1.@new(_Count * 40UL);
			}
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (pcu._wbiteminfo*)ptr;
	}

	/// <summary>
	/// Same cap value as WbMaxSize.
	/// </summary>
	internal unsafe static ulong WbMaxSizeB(std.WbAllocator* c)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Returns h; c is not read.
	/// </summary>
	internal unsafe static std.AdjItemAllocator* AdjAllocIdentityB(std.AdjItemAllocator* c, std.AdjItemAllocator* h)
	{
		return h;
	}

	/// <summary>
	/// Marked SpecialName; returns c and leaves it unchanged, A_0 unread.
	/// </summary>
	[SpecialName]
	internal unsafe static std.AdjItemAllocator* AdjAllocAssign(std.AdjItemAllocator* c, std.AdjItemAllocator* A_0)
	{
		return c;
	}

	internal unsafe static pcu._adliteminfo* AllocateAdjItemsB(std.AdjItemAllocator* c, ulong _Count)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			if (461168601842738790UL >= _Count)
			{
				ptr = Module1.@new(_Count * 40UL);
			}
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (pcu._adliteminfo*)ptr;
	}

	/// <summary>
	/// Same cap value as AdjMaxSize.
	/// </summary>
	internal unsafe static ulong AdjMaxSizeB(std.AdjAllocator* c)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Same cap; the allocator argument is not read.
	/// </summary>
	internal unsafe static ulong WbMaxSizeC(std.WbItemAllocator* _Al)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Same cap; the allocator argument is not read.
	/// </summary>
	internal unsafe static ulong AdjMaxSizeC(std.AdjItemAllocator* _Al)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Same cap value again.
	/// </summary>
	internal unsafe static ulong WbMaxSizeD(std.WbItemAllocator* c)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Same cap value again.
	/// </summary>
	internal unsafe static ulong AdjMaxSizeD(std.AdjItemAllocator* c)
	{
		return 461168601842738790UL;
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* WbItemIdentity(pcu._wbiteminfo* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Guarded copy of h into _Ptr through CopyConstructWbItem: null _Ptr is skipped, and _Ptr goes
	/// to delete if the copy throws; c is unused.
	/// </summary>
	internal unsafe static void ConstructWbItem(std.WbAllocator* c, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructWbItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Same body as ConstructWbItem.
	/// </summary>
	internal unsafe static void ConstructWbItemB(std.WbAllocator* c, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructWbItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjItemIdentityB(pcu._adliteminfo* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Guarded copy through CopyConstructAdjItem, with the same null skip and release on exception
	/// as ConstructWbItem.
	/// </summary>
	internal unsafe static void ConstructAdjItem(std.AdjAllocator* c, pcu._adliteminfo* _Ptr, pcu._adliteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructAdjItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Same body as ConstructAdjItem.
	/// </summary>
	internal unsafe static void ConstructAdjItemB(std.AdjAllocator* c, pcu._adliteminfo* _Ptr, pcu._adliteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructAdjItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjItemIdentityC(pcu._adliteminfo* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Allocator-free form of AllocateWbItems with the same cap and failure rules; the second
	/// parameter is never read.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* AllocateWbBuffer(ulong _Count, pcu._wbiteminfo* __unnamed001)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			if (461168601842738790UL >= _Count)
			{
				ptr = Module1.@new(_Count * 40UL);
			}
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (pcu._wbiteminfo*)ptr;
	}

	/// <summary>
	/// Allocator-free form of AllocateAdjItems; the second parameter is never read.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AllocateAdjBuffer(ulong _Count, pcu._adliteminfo* __unnamed001)
	{
		void* ptr = null;
		if (_Count != 0UL)
		{
			if (461168601842738790UL >= _Count)
			{
				ptr = Module1.@new(_Count * 40UL);
			}
			if (ptr == null)
			{
				Module1.ThrowBadAlloc();
				return null;
			}
		}
		return (pcu._adliteminfo*)ptr;
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* WbItemIdentityB(pcu._wbiteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded copy with the source in c; _Al is not read and _Ptr is released if
	/// CopyConstructWbItem throws.
	/// </summary>
	internal unsafe static void ConstructWbItemFromPtr(std.WbItemAllocator* _Al, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructWbItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* WbItemIdentityC(pcu._wbiteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same body as ConstructWbItemFromPtr.
	/// </summary>
	internal unsafe static void ConstructWbItemFromPtrB(std.WbItemAllocator* _Al, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructWbItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjItemIdentityD(pcu._adliteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Guarded copy with the source in c; _Al is not read and _Ptr is released if
	/// CopyConstructAdjItem throws.
	/// </summary>
	internal unsafe static void ConstructAdjItemFromPtr(std.AdjItemAllocator* _Al, pcu._adliteminfo* _Ptr, pcu._adliteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructAdjItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjItemIdentityE(pcu._adliteminfo* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same body as ConstructAdjItemFromPtr.
	/// </summary>
	internal unsafe static void ConstructAdjItemFromPtrB(std.AdjItemAllocator* _Al, pcu._adliteminfo* _Ptr, pcu._adliteminfo* c)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructAdjItem(_Ptr, c);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Forwards to MoveWbItemsTagged with 0 and a default tag; MoveWbItemsAlt makes the same call.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* MoveWbItems(pcu._wbiteminfo* _First, pcu._wbiteminfo* _Last, pcu._wbiteminfo* _Dest, std.WbAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveWbItemsTagged(_First, _Last, _Dest, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Forwards to MoveAdjItemsTagged with 0 and a default tag.
	/// </summary>
	internal unsafe static pcu._adliteminfo* MoveAdjItems(pcu._adliteminfo* _First, pcu._adliteminfo* _Last, pcu._adliteminfo* _Dest, std.AdjAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveAdjItemsTagged(_First, _Last, _Dest, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Guarded copy of _Val into _Ptr; null _Ptr is skipped, and _Ptr is released if
	/// CopyConstructWbItem throws.
	/// </summary>
	internal unsafe static void ConstructWbItemInPlace(std.WbItemAllocator* c, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* _Val)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructWbItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Guarded copy of _Val into _Ptr through CopyConstructAdjItem, same null and exception rules.
	/// </summary>
	internal unsafe static void ConstructAdjItemInPlace(std.AdjItemAllocator* c, pcu._adliteminfo* _Ptr, pcu._adliteminfo* _Val)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructAdjItem(_Ptr, _Val);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* WbItemSource(pcu._wbiteminfo* _Src)
	{
		return _Src;
	}

	/// <summary>
	/// Unlike MoveWbItems, this goes to MoveWbItemsForwardTagged and passes no 0 argument.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* MoveWbItemsForward(pcu._wbiteminfo* _First, pcu._wbiteminfo* _Last, pcu._wbiteminfo* _Dest, std.WbAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveWbItemsForwardTagged(_First, _Last, _Dest, _Al, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Writes _Src's address into the slot at _Dest as a raw 64-bit value, then returns _Dest.
	/// </summary>
	internal unsafe static pcu._wbiteminfo** WbItemPtrAssign(pcu._wbiteminfo** _Dest, pcu._wbiteminfo* _Src)
	{
		*(long*)_Dest = (long)_Src;
		return _Dest;
	}

	/// <summary>
	/// A single guarded copy despite the name, with the same rules as ConstructWbItem.
	/// </summary>
	internal unsafe static void ConstructWbItemRetry(std.WbItemAllocator* c, pcu._wbiteminfo* _Ptr, pcu._wbiteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructWbItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static pcu._adliteminfo* AdjItemSource(pcu._adliteminfo* _Src)
	{
		return _Src;
	}

	/// <summary>
	/// Goes to MoveAdjItemsForwardTagged with a default tag and no 0 argument, unlike MoveAdjItems.
	/// </summary>
	internal unsafe static pcu._adliteminfo* MoveAdjItemsForward(pcu._adliteminfo* _First, pcu._adliteminfo* _Last, pcu._adliteminfo* _Dest, std.AdjAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveAdjItemsForwardTagged(_First, _Last, _Dest, _Al, _Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// Writes _Src's address into the slot at _Dest as a raw 64-bit value, then returns _Dest.
	/// </summary>
	internal unsafe static pcu._adliteminfo** AdjItemPtrAssign(pcu._adliteminfo** _Dest, pcu._adliteminfo* _Src)
	{
		*(long*)_Dest = (long)_Src;
		return _Dest;
	}

	/// <summary>
	/// Single guarded copy through CopyConstructAdjItem; null is skipped, and _Ptr is released on
	/// exception.
	/// </summary>
	internal unsafe static void ConstructAdjItemRetry(std.AdjItemAllocator* c, pcu._adliteminfo* _Ptr, pcu._adliteminfo* h)
	{
		IntPtr value = (IntPtr)((void*)_Ptr);
		bool flag = false;
		try
		{
			if (_Ptr == null)
			{
				flag = true;
			}
			else
			{
				Module1.CopyConstructAdjItem(_Ptr, h);
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(value.ToPointer(), (std.nothrow_t*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Same call as MoveWbItems, into MoveWbItemsTagged with 0 and a default tag.
	/// </summary>
	internal unsafe static pcu._wbiteminfo* MoveWbItemsAlt(pcu._wbiteminfo* _First, pcu._wbiteminfo* _Last, pcu._wbiteminfo* _Dest, std.WbAllocator* _Al)
	{
		std._Nonscalar_ptr_iterator_tag _Nonscalar_ptr_iterator_tag = default(std._Nonscalar_ptr_iterator_tag);
		return Module1.MoveWbItemsTagged(_First, _Last, _Dest, _Al, 0L, _Nonscalar_ptr_iterator_tag);
	}
}
