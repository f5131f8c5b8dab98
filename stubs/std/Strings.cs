// Replaces the internals of std::string and std::wstring the native half calls (_Tidy, assign,
// append, move, compare) over the layout of std.string/std.wstring: data, size, capacity. Both share one
// body per operation, with the character width as a parameter.
using System;

internal partial class Module1
{
	internal static unsafe void TidyString(std.@string* self, bool built, ulong newSize) => TidyString(self, built);
	internal static unsafe void TidyWString(std.wstring* self, bool built, ulong newSize) => TidyString((std.@string*)self, built);
	internal static unsafe std.@string* AssignSubstring(std.@string* self, std.@string* right, ulong offset, ulong count) => AssignStringRange(self, right, offset, count, 1);
	internal static unsafe std.wstring* AssignWSubstring(std.wstring* self, std.wstring* right, ulong offset, ulong count) => (std.wstring*)AssignStringRange((std.@string*)self, (std.@string*)right, offset, count, 2);
	internal static unsafe void AssignMovedString(std.@string* self, std.@string* right) => MoveString(self, right);
	internal static unsafe void AssignMovedWString(std.wstring* self, std.wstring* right) => MoveString((std.@string*)self, (std.@string*)right);

	/// <summary>
	/// Appends count characters of right from offset on.
	/// </summary>
	internal static unsafe std.@string* AppendToString(std.@string* self, std.@string* right, ulong offset, ulong count)
	{
		if (offset > right->Size)
		{
			throw new ArgumentOutOfRangeException(nameof(offset));
		}
		ulong n = Math.Min(count, right->Size - offset);
		ulong size = self->Size;
		ReserveString(self, size + n, 1);
		memmove(self->Data + size, right->Data + offset, n);
		SetStringSize(self, size + n, 1);
		return self;
	}

	/// <summary>
	/// Appends count copies of ch.
	/// </summary>
	internal static unsafe std.@string* AppendToString(std.@string* self, ulong count, sbyte ch)
	{
		ulong size = self->Size;
		ReserveString(self, size + count, 1);
		for (ulong i = 0; i < count; i++)
		{
			self->Data[size + i] = ch;
		}
		SetStringSize(self, size + count, 1);
		return self;
	}

	/// <summary>
	/// Compares with a zero-ended string, byte by byte as unsigned values; null counts as empty.
	/// </summary>
	internal static unsafe int CompareString(std.@string* self, sbyte* right)
	{
		ulong rightSize = 0;
		while (right != null && right[rightSize] != 0)
		{
			rightSize++;
		}
		ulong n = Math.Min(self->Size, rightSize);
		for (ulong i = 0; i < n; i++)
		{
			int d = (byte)self->Data[i] - (byte)right[i];
			if (d != 0)
			{
				return d;
			}
		}
		return self->Size.CompareTo(rightSize);
	}

	// With built set the string was made before and its buffer is freed; otherwise its bytes are
	// raw. Either way it is empty afterwards.
	private static unsafe void TidyString(std.@string* self, bool built)
	{
		if (built)
		{
			delete(self->Data);
		}
		*self = default;
	}

	private static unsafe std.@string* AssignStringRange(std.@string* self, std.@string* right, ulong offset, ulong count, int width)
	{
		if (offset > right->Size)
		{
			throw new ArgumentOutOfRangeException(nameof(offset));
		}
		ulong n = Math.Min(count, right->Size - offset);
		ReserveString(self, n, width);
		memmove(self->Data, (byte*)right->Data + offset * (ulong)width, n * (ulong)width);
		SetStringSize(self, n, width);
		return self;
	}

	private static unsafe void MoveString(std.@string* self, std.@string* right)
	{
		if (self != right)
		{
			delete(self->Data);
			*self = *right;
			*right = default;
		}
	}

	// Makes room for capacity characters and the ending zero, keeping the contents.
	private static unsafe void ReserveString(std.@string* self, ulong capacity, int width)
	{
		if (capacity <= self->Capacity && self->Data != null)
		{
			return;
		}
		capacity = Math.Max(capacity, self->Capacity * 2);
		sbyte* data = (sbyte*)@new((capacity + 1) * (ulong)width);
		memmove(data, self->Data, self->Size * (ulong)width);
		delete(self->Data);
		self->Data = data;
		self->Capacity = capacity;
		SetStringSize(self, self->Size, width);
	}

	private static unsafe void SetStringSize(std.@string* self, ulong size, int width)
	{
		self->Size = size;
		if (self->Data != null)
		{
			for (int i = 0; i < width; i++)
			{
				((byte*)self->Data)[size * (ulong)width + (ulong)i] = 0;
			}
		}
	}
}
