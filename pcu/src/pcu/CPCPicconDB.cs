using System;
using System.Runtime.InteropServices;

namespace pcu
{
	// The picture-control store: the list of entries comes first.
	internal struct CPCPicconDB
	{
		public std.PicconItemList Items;
		// 1 when the Optional Picture Controls (built-in ids 10 and 11) are installed.
		public int OptionalInstalled;

		// One stored picture control (40 bytes). Parameters and Thumbnail belong to the entry.
		internal unsafe struct _picconitem
		{
			public int PicconID;
			public int Version;
			public _pcuparameters* Parameters;
			// GCHandle of the thumbnail System.Drawing.Bitmap, 0 for none.
			public IntPtr Thumbnail;
			public int DisplayOrder;
			public int Enabled;
			public long Unused;
		}
	}
}

internal partial class Module1
{
	/// <summary>
	/// Copy constructor of a store entry: the values, a copy of its parameters and a handle of its
	/// own to the same thumbnail.
	/// </summary>
	internal static unsafe void CopyConstructPicconItem(pcu.CPCPicconDB._picconitem* self, pcu.CPCPicconDB._picconitem* other)
	{
		*self = *other;
		if (other->Parameters != null)
		{
			self->Parameters = AllocateParameters((std.ParametersAllocatorWrap*)null, 1ul);
			CopyConstructParameters(self->Parameters, other->Parameters);
		}
		if (other->Thumbnail != IntPtr.Zero)
		{
			self->Thumbnail = GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr(other->Thumbnail).Target));
		}
	}

	/// <summary>
	/// Destructor of a store entry.
	/// </summary>
	internal static unsafe void DestroyPicconItem(pcu.CPCPicconDB._picconitem* self)
	{
		if (self->Parameters != null)
		{
			ReleaseParameters(self->Parameters, 1u);
		}
		if (self->Thumbnail != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(self->Thumbnail).Free();
		}
	}

	/// <summary>
	/// The id of the entry of version ver whose base is baseID and whose name is key; -1 when the
	/// store holds none.
	/// </summary>
	internal static unsafe int FindPicconIdByName(pcu.CPCPicconDB* self, int ver, int baseID, std.@string* key, std.PicconItemList* items)
	{
		if (items->Head == null)
		{
			return -1;
		}
		for (std.PicconItemNode* node = items->Head->Next; node != items->Head; node = node->Next)
		{
			pcu._pcuparameters* p = node->Value.Parameters;
			if (node->Value.Version == ver && p != null && p->BasePicconID == baseID && IsEqualToString(key, p->Name.Data))
			{
				return node->Value.PicconID;
			}
		}
		return -1;
	}
}
