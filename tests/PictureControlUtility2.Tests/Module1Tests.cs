/*
 * Calls Module1 helpers of the native half directly with raw pointers. It covers id bit decoding,
 * the built-in picture control and white balance mappings, the critical-section mutex with its
 * auto lock, the block and item allocators, and the byte string type. It also looks up a stored
 * picture control in a list it builds by hand. Several helpers receive a null first pointer here
 * and still give their results. Each test gives back the native memory it allocates before it
 * ends.
 */
using System;
using System.Threading;
using bellerio.picture_control_defs;
using bellerio.wb_adjustment_definitions;
using Xunit;

public unsafe class Module1Tests
{
	[Theory]
	[InlineData(0x00000005, 0, -1)]
	[InlineData(0x01000005, 1, -1)]
	[InlineData(0x02000007, 2, 2)]
	[InlineData(0x03000000, -1, 2)]
	[InlineData(0x04000000, -1, -1)]
	public void PicconKindAndTypeFollowTheIdBits(int id, int kind, int type)
	{
		// In these cases the kind is 0, 1 or 2 for the top bytes 0x00 to 0x02 and -1 for 0x03 and
		// 0x04; the type code is 2 only for 0x02000007 and 0x03000000.
		Assert.Equal(kind, Module1.PicconKindFromId(null, id));
		Assert.Equal(type, Module1.PicconTypeCode(null, id));
	}

	[Theory]
	[InlineData(0, 1, picture_control_id_type.neutral, false)]
	[InlineData(3, 962, picture_control_id_type.muted, false)]
	[InlineData(5, 1613, picture_control_id_type.dark_yellow, false)]
	[InlineData(10, 1158, picture_control_id_type.blue_green, true)]
	[InlineData(11, 1223, picture_control_id_type.cyanotype, true)]
	[InlineData(12, 654, picture_control_id_type.flat, false)]
	public void BuiltInIndexMapsToBaseCodeAndSdkId(int index, int code, object sdkId, bool special)
	{
		// Each index is traced through its base code to the SDK id; only indices 10 and 11 are
		// special among these cases.
		Assert.Equal(code, Module1.MapPicconToCode(null, index));
		Assert.Equal(sdkId, (object)Module1.PictureControlIdFromBaseId(code));
		Assert.Equal(special, Module1.IsSpecialPiconBase(null, index));
	}

	[Fact]
	public void UnknownBaseCodeIsStandard()
	{
		// A base code with no match, such as 500, falls back to standard.
		Assert.Equal(picture_control_id_type.standard, Module1.PictureControlIdFromBaseId(500));
	}

	[Theory]
	[InlineData(0, method_type.uc, temperature_type.temp4500k)]
	[InlineData(2, method_type.preset, temperature_type.temp3600k)]
	[InlineData(12, method_type.preset, temperature_type.temp6400k)]
	[InlineData(14, method_type.speed, temperature_type.temp3500k)]
	[InlineData(16, method_type.standard, temperature_type.temp4500k)]
	[InlineData(17, method_type.manual, temperature_type.temp3500k)]
	[InlineData(-1, method_type.manual, temperature_type.temp3500k)]
	public void WhiteBalanceValuesMapToMethodAndTemperature(int value, object method, object temperature)
	{
		// Values outside the table, 17 and -1, give manual with 3500 K, the same as 17.
		Assert.Equal(method, (object)Module1.WbMethodFromValue(null, value));
		Assert.Equal(temperature, (object)Module1.WbTemperatureFromValue(null, value));
	}

	[Fact]
	public void AutoLockExcludesAnotherThread()
	{
		// The mutex lives in a raw block from @new, so the test tears it down by hand:
		// DeleteCriticalSection frees the GCHandle the section holds, then delete frees the block.
		pcu.CPcuMutex* mutex = Module1.InitializeMutex((pcu.CPcuMutex*)Module1.@new((ulong)sizeof(pcu.CPcuMutex)));
		pcu.CPcuAutoLock held;
		Module1.AcquireAutoLock(&held, mutex);
		bool entered = false;
		var thread = new Thread(() =>
		{
			pcu.CPcuAutoLock other;
			Module1.AcquireAutoLock(&other, mutex);
			Volatile.Write(ref entered, true);
			Module1.ReleaseAutoLock(&other);
		});
		thread.Start();
		// The second thread must still be blocked after 200 ms while this thread holds the lock,
		// and must finish within 5 s once it is released; Volatile carries the flag between
		// threads.
		Assert.False(thread.Join(200));
		Assert.False(Volatile.Read(ref entered));
		Module1.ReleaseAutoLock(&held);
		Assert.True(thread.Join(5000));
		Assert.True(entered);
		Module1.DeleteCriticalSection(&mutex->Section);
		Module1.delete(mutex);
	}

	[Fact]
	public void AllocatorBlocksHoldTheirBytes()
	{
		bellerio.abstract_allocator.default_allocator al;
		byte* block = (byte*)Module1.AllocateBlock(&al, 64ul, bellerio.abstract_allocator.priority_type.normal);
		// Writing and reading all 64 bytes shows the block really has the size asked for.
		for (int i = 0; i < 64; i++)
		{
			block[i] = (byte)i;
		}
		Assert.Equal(63, block[63]);
		Module1.FreeBlock(&al, block);
	}

	[Fact]
	public void ItemAllocationIsNullForZeroAndThrowsPastTheLimit()
	{
		std.FilterInfoAllocatorWrap al;
		// Zero items gives null rather than an empty block; a count past the allocator's limit
		// throws OutOfMemoryException.
		Assert.True(Module1.AllocateFilterItems(&al, 0ul) == null);
		pcu._filteriteminfo* items = Module1.AllocateFilterItems(&al, 3ul);
		Assert.True(items != null);
		Module1.FreeFilterItems(&al, items, 3ul);
		Assert.Throws<OutOfMemoryException>(() => { std.FilterInfoAllocatorWrap a; Module1.AllocateFilterItems(&a, 461168601842738791ul); });
	}

	[Fact]
	public void StringsAssignAppendAndCompare()
	{
		std.@string a = default, b = default;
		// Traced: a becomes "xx" from 2 copies of 'x', then "xxy"; b copies a and appends it,
		// giving "xxyxxy", which matches the text while a does not.
		Module1.AppendToString(&a, 2ul, (sbyte)'x');
		Module1.AppendChar(&a, (sbyte)'y');
		Module1.CopyAssignString(&b, &a);
		Module1.AppendString(&b, &a);
		fixed (byte* text = new byte[] { (byte)'x', (byte)'x', (byte)'y', (byte)'x', (byte)'x', (byte)'y', 0 })
		{
			Assert.True(Module1.IsEqualToString(&b, (sbyte*)text));
			Assert.True(Module1.StringNotEquals(&a, (sbyte*)text));
		}
		Module1.ClearString(&a);
		Module1.ClearString(&b);
	}

	[Theory]
	[InlineData(2, 962, "Mine", 0x02000002)]
	[InlineData(1, 962, "Mine", 0x01000001)]
	[InlineData(2, 1613, "Mine", -1)]
	[InlineData(2, 962, "Other", -1)]
	public void FindPicconItemMatchesVersionBaseAndName(int version, int baseId, string name, int id)
	{
		pcu.CPCPicconDB db = default;
		// Head is the list's sentinel node; AddEntry links entries in before it, at the tail.
		db.Items.Head = Module1.AllocateNodes((std.PicconItemListAlloc*)&db);
		AddEntry(db.Items.Head, 0x01000001, 1, 962, "Mine");
		AddEntry(db.Items.Head, 0x02000002, 2, 962, "Mine");
		std.@string key = Text(name);
		// Only an entry with the same version, base code and name matches: version 2 finds
		// 0x02000002, version 1 finds 0x01000001, and a different base code or name gives -1.
		Assert.Equal(id, Module1.FindPicconItem(&db, version, baseId, &key));
		Module1.ClearString(&key);
		Module1.DestroyPicconItemList(&db.Items);
	}

	private static void AddEntry(std.PicconItemNode* head, int id, int version, int baseId, string name)
	{
		// The new node gets the sentinel and the old last node as neighbours; the two lines at the
		// end point the old last node and the head at it.
		std.PicconItemNode* node = Module1.BuyPicconItemNode(null, head, head->Prev);
		node->Value = default;
		node->Value.PicconID = id;
		node->Value.Version = version;
		// The parameters are a separate block, cleared with default before the base code and name
		// are set.
		node->Value.Parameters = Module1.AllocateParameters((std.ParametersAllocatorWrap*)null, 1ul);
		*node->Value.Parameters = default;
		node->Value.Parameters->BasePicconID = baseId;
		node->Value.Parameters->Name = Text(name);
		head->Prev->Next = node;
		head->Prev = node;
	}

	private static std.@string Text(string s)
	{
		std.@string text = default;
		foreach (char c in s)
		{
			// Each char is cast to sbyte, so only ASCII text keeps its value.
			Module1.AppendChar(&text, (sbyte)c);
		}
		return text;
	}
}
