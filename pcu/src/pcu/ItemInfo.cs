namespace pcu
{
	// The choice lists of a picture control and of the preview adjustments: the value a combo
	// selects and its caption. Each is 40 bytes.
	internal struct _filteriteminfo { public int FilterType; public std.@string caption; }
	internal struct _toningiteminfo { public int ToningType; public std.@string caption; }
	internal struct _wbiteminfo { public int WhiteBalanceType; public std.@string caption; }
	internal struct _adliteminfo { public int ADL; public std.@string caption; }

	// A tone-curve anchor, 0..1 on both axes.
	internal struct _position { public double x; public double y; }
}

internal partial class Module1
{
	/// <summary>
	/// Copy constructors of the four item records: the value, then a fresh copy of the caption.
	/// </summary>
	internal static unsafe void CopyConstructFilterItem(pcu._filteriteminfo* self, pcu._filteriteminfo* other)
	{
		self->FilterType = other->FilterType;
		self->caption = default;
		CopyAssignString(&self->caption, &other->caption);
	}

	internal static unsafe void CopyConstructToningItem(pcu._toningiteminfo* self, pcu._toningiteminfo* other)
	{
		self->ToningType = other->ToningType;
		self->caption = default;
		CopyAssignString(&self->caption, &other->caption);
	}

	internal static unsafe void CopyConstructWbItem(pcu._wbiteminfo* self, pcu._wbiteminfo* other)
	{
		self->WhiteBalanceType = other->WhiteBalanceType;
		self->caption = default;
		CopyAssignString(&self->caption, &other->caption);
	}

	internal static unsafe void CopyConstructAdjItem(pcu._adliteminfo* self, pcu._adliteminfo* other)
	{
		self->ADL = other->ADL;
		self->caption = default;
		CopyAssignString(&self->caption, &other->caption);
	}
}
