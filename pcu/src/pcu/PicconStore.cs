using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using pcu;

// The picture-control part of the rome frame: the store (built-in and custom entries), the
// current parameters and their setters, save, save as new, rename and delete. Every call takes
// the frame's lock and returns 0 or an error (-1; PCURESULT's values); a null frame is an error.
internal partial class Module1
{
	// The built-in picture controls by id; MapPicconToCode gives each one's base code.
	private static readonly int[] BuiltInPiccons = { 2, 3, 4, 5, 6, 7, 8, 10, 11, 12 };
	private static readonly string[] BuiltInNames = { "Standard", "Neutral", "Vivid", "Monochrome", "D2X Mode 1", "D2X Mode 2", "D2X Mode 3", "Portrait", "Landscape", "Flat" };

	// The values of a picture control lie in _pcuparameters one after another, from QuickAdjust
	// on: 0 quick adjust, 1 sharpening, 2 clarity, 3 contrast, 4 brightness, 5 saturation, 6 hue,
	// 7 toning saturation. Their ranges (min, max), the same for every base.
	private static readonly double[] ValueRanges = { -2, 2, 0, 9, -5, 5, -3, 3, -1, 1, -3, 3, -3, 3, 1, 7 };
	private static readonly string[] FilterCaptions = { "Off", "Yellow", "Orange", "Red", "Green" };
	private static readonly string[] ToningCaptions = { "B&W", "Sepia", "Cyanotype", "Red", "Yellow", "Green", "Blue Green", "Blue", "Purple Blue", "Red Purple" };

	// The installer of the Optional Picture Controls makes this key.
	internal const string OptionalPicconKey = @"SOFTWARE\Bellerio\Picture Control Utility 2\Optional Picture Control";
	private const int MonochromeCode = 1613;
	private const int FlatId = 12;

	internal static unsafe T* NewZeroed<T>() where T : unmanaged
	{
		T* p = (T*)@new((ulong)sizeof(T));
		*p = default;
		return p;
	}

	internal static unsafe void SetStringText(std.@string* self, string text)
	{
		ClearString(self);
		foreach (byte b in Encoding.UTF8.GetBytes(text ?? ""))
		{
			AppendChar(self, (sbyte)b);
		}
	}

	internal static unsafe string StringText(std.@string* self)
	{
		return self->Data == null ? "" : new string(self->Data, 0, (int)self->Size, Encoding.UTF8);
	}

	/// <summary>
	/// Constructor: the lock, the parts (picture-control processing on), the progress cells and
	/// the store with the built-in and the saved custom picture controls; no image, no current
	/// entry.
	/// </summary>
	internal static unsafe void ConstructRomeFrame(CPCRomeFrame* self, int* loading, int* rendering)
	{
		*self = default;
		InitializeMutex(&self->Mutex);
		self->ProgressLoading = loading;
		self->ProgressRendering = rendering;
		self->PicConManager = NewZeroed<CPicConManager>();
		self->PicConManager->Enabled = 1;
		self->LUTManager = NewZeroed<CPicConLUTManager>();
		self->PreviewAdjustmentManager = CreatePreviewAdjustmentManager();
		self->ImageManager = NewZeroed<CImageManager>();
		self->PicconDB = NewZeroed<CPCPicconDB>();
		LoadPicconDB(self->PicconDB);
	}

	private static unsafe void LoadPicconDB(CPCPicconDB* db)
	{
		db->Items.Head = BuyPicconItemNode(null, null, null);
		using (RegistryKey key = Registry.LocalMachine.OpenSubKey(OptionalPicconKey))
		{
			db->OptionalInstalled = key != null ? 1 : 0;
		}
		for (int i = 0; i < BuiltInPiccons.Length; i++)
		{
			if (!IsSpecialPiconBase(db, BuiltInPiccons[i]) || db->OptionalInstalled != 0)
			{
				_pcuparameters* p = NewParameters(BuiltInPiccons[i]);
				SetStringText(&p->Name, BuiltInNames[i]);
				AddPicconItem(db, BuiltInPiccons[i], p, IntPtr.Zero);
			}
		}
		string folder = PicconStoreFolder();
		if (!Directory.Exists(folder))
		{
			return;
		}
		string[] files = Directory.GetFiles(folder);
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string path in files)
		{
			int id, version;
			IntPtr thumbnail;
			if (!int.TryParse(Path.GetFileNameWithoutExtension(path), System.Globalization.NumberStyles.HexNumber, null, out id) || PicconKindFromId(db, id) <= 0)
			{
				continue;
			}
			_pcuparameters* p = AllocateParameters((std.ParametersAllocatorWrap*)null, 1ul);
			if (ReadPicconFile(db, path, p, &version, &thumbnail) != 0)
			{
				delete(p);
				continue;
			}
			p->PictureControlID = id;
			AddPicconItem(db, id, p, thumbnail);
		}
	}

	/// <summary>
	/// The folder of the saved custom picture controls, one file each in the layout of an
	/// exported file, named by the id in hex.
	/// </summary>
	internal static string PicconStoreFolder()
	{
		return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bellerio", "Picture Control Utility 2", "PictureControls");
	}

	private static unsafe string PicconStorePath(CPCPicconDB* db, int id)
	{
		return Path.Combine(PicconStoreFolder(), id.ToString("X8") + (PicconTypeCode(db, id) == 2 ? ".NP2" : ".NCP"));
	}

	/// <summary>
	/// Writes a custom entry to its file in the store.
	/// </summary>
	internal static unsafe int SavePicconItem(CPCPicconDB* db, CPCPicconDB._picconitem* item)
	{
		try
		{
			Directory.CreateDirectory(PicconStoreFolder());
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			return -1;
		}
		return WritePicconFile(item->Parameters, item->Version, StringText(&item->Parameters->Comment), item->Thumbnail, PicconStorePath(db, item->PicconID));
	}

	/// <summary>
	/// A new record with the default values of built-in id, the identity curve and, for
	/// monochrome, the filter and toning choices.
	/// </summary>
	internal static unsafe _pcuparameters* NewParameters(int id)
	{
		_pcuparameters* p = AllocateParameters((std.ParametersAllocatorWrap*)null, 1ul);
		*p = default;
		p->PictureControlID = id;
		p->BasePicconID = id;
		p->isValidParameters = 1;
		p->Sharpening.Value = 3;
		p->ToningSaturation.Value = 4;
		ResetCurve(p);
		if (MapPicconToCode(null, id) == MonochromeCode)
		{
			std.FilterInfoAllocatorWrap filterAl = default;
			p->FilterList.First = AllocateFilterItems(&filterAl, (ulong)FilterCaptions.Length);
			p->FilterList.Last = p->FilterList.End = p->FilterList.First + FilterCaptions.Length;
			for (int i = 0; i < FilterCaptions.Length; i++)
			{
				p->FilterList.First[i] = default;
				p->FilterList.First[i].FilterType = i;
				SetStringText(&p->FilterList.First[i].caption, FilterCaptions[i]);
			}
			std.ToningInfoAllocatorWrap toningAl = default;
			p->ToningList.First = AllocateToningItems(&toningAl, (ulong)ToningCaptions.Length);
			p->ToningList.Last = p->ToningList.End = p->ToningList.First + ToningCaptions.Length;
			for (int i = 0; i < ToningCaptions.Length; i++)
			{
				p->ToningList.First[i] = default;
				p->ToningList.First[i].ToningType = i;
				SetStringText(&p->ToningList.First[i].caption, ToningCaptions[i]);
			}
		}
		return p;
	}

	/// <summary>
	/// The identity curve: levels 0..1, gamma 1, anchors at (0,0) and (1,1), custom curve off.
	/// </summary>
	internal static unsafe void ResetCurve(_pcuparameters* p)
	{
		ClearPositionVector(&p->Curve.Points);
		std.PositionAllocatorWrap al = default;
		p->Curve.Points.First = AllocatePositions(&al, 2ul);
		p->Curve.Points.Last = p->Curve.Points.End = p->Curve.Points.First + 2;
		p->Curve.Points.First[0] = default;
		p->Curve.Points.First[1] = new _position { x = 1, y = 1 };
		p->UsingCustomCurve = 0;
		p->Curve.BlackLevel = p->Curve.BlackOutLevel = 0;
		p->Curve.WhiteLevel = p->Curve.WhiteOutLevel = p->Curve.Gamma = 1;
		p->Curve.GammaLevel = 1;
	}

	/// <summary>
	/// Appends an entry holding p (taken over) and thumbnail (a GCHandle, taken over) to the
	/// store.
	/// </summary>
	private static unsafe CPCPicconDB._picconitem* AddPicconItem(CPCPicconDB* db, int id, _pcuparameters* p, IntPtr thumbnail)
	{
		CPCPicconDB._picconitem item = default;
		item.PicconID = id;
		item.Version = PicconKindFromId(db, id);
		item.Parameters = p;
		item.Thumbnail = thumbnail;
		item.Enabled = 1;
		return &AppendPicconNode(&db->Items, &item)->Value;
	}

	private static unsafe std.PicconItemNode* AppendPicconNode(std.PicconItemList* list, CPCPicconDB._picconitem* item)
	{
		std.PicconItemNode* node = BuyPicconItemNode(null, list->Head, list->Head->Prev);
		node->Value = *item;
		node->Prev->Next = node;
		list->Head->Prev = node;
		list->Size++;
		return node;
	}

	/// <summary>
	/// The store entry of id, null when there is none. Built-in ids are matched by their base
	/// code, so 0, 1 and 9 reach STANDARD as MapPicconToCode gives.
	/// </summary>
	internal static unsafe CPCPicconDB._picconitem* FindPicconEntry(CPCPicconDB* db, int id)
	{
		bool builtIn = PicconKindFromId(db, id) == 0;
		for (std.PicconItemNode* node = db->Items.Head->Next; node != db->Items.Head; node = node->Next)
		{
			int other = node->Value.PicconID;
			if (builtIn ? PicconKindFromId(db, other) == 0 && MapPicconToCode(db, other) == MapPicconToCode(db, id) : other == id)
			{
				return &node->Value;
			}
		}
		return null;
	}

	/// <summary>
	/// A new custom id of the version: its bit and the next CreatedNumber, above every id in the
	/// store.
	/// </summary>
	private static unsafe int NewPicconId(CPCPicconDB* db, int version)
	{
		int last = 0;
		for (std.PicconItemNode* node = db->Items.Head->Next; node != db->Items.Head; node = node->Next)
		{
			last = Math.Max(last, node->Value.PicconID & 0x00FFFFFF);
		}
		return (version == 2 ? 0x02000000 : 0x01000000) | (last + 1);
	}

	/// <summary>
	/// Sets what depends on the version shown and on the base: each value's range and step (0.25
	/// in version 2, else 1), which values can be set, and whether the entry can be chosen (not
	/// when its Optional Picture Control is not installed, nor FLAT in version 1). An NP2 entry can
	/// be chosen in version 1: the app keeps the product from changing only for FLAT (and D2X),
	/// and saves an entry of the other version as a new one.
	/// </summary>
	internal static unsafe void PrepareParameters(CPCPicconDB* db, _pcuparameters* p, int version)
	{
		for (int i = 0; i < 8; i++)
		{
			_pcuvalue* v = &p->QuickAdjust + i;
			v->Min = ValueRanges[2 * i];
			v->Max = ValueRanges[2 * i + 1];
			v->Step = version == 2 ? 0.25 : 1;
		}
		byte mono = (byte)(MapPicconToCode(db, p->BasePicconID) == MonochromeCode ? 1 : 0);
		p->ModifiedPictureControlVersion = version;
		p->CanSetQuickAdjust = p->CanSetClarity = 1;
		p->CanSetContrast = p->CanSetBrightness = (byte)(1 - p->UsingCustomCurve);
		p->CanSetSaturation = p->CanSetHue = (byte)(1 - mono);
		p->CanSetFilter = p->CanSetToning = p->CanSetToningSaturation = mono;
		bool missing = IsSpecialPiconBase(db, p->BasePicconID) && db->OptionalInstalled == 0;
		p->isSelectable = (byte)(missing || version == 1 && p->BasePicconID == FlatId ? 0 : 1);
	}

	// Whether a and b hold the same picture control values and curve (names aside). Quick adjust
	// is left out: the app sets it back to 0 on every selection, and its effect lies in the values
	// it moves.
	private static unsafe bool SameValues(_pcuparameters* a, _pcuparameters* b)
	{
		for (int i = 1; i < 8; i++)
		{
			if ((&a->QuickAdjust)[i].Value != (&b->QuickAdjust)[i].Value)
			{
				return false;
			}
		}
		long n = a->Curve.Points.Last - a->Curve.Points.First;
		if (a->Process != b->Process || a->FilterType != b->FilterType || a->ToningType != b->ToningType
			|| a->IsAutoSharpeningEnabled != b->IsAutoSharpeningEnabled || a->IsAutoClarityEnabled != b->IsAutoClarityEnabled
			|| a->IsAutoContrastEnabled != b->IsAutoContrastEnabled || a->IsAutoSaturationEnabled != b->IsAutoSaturationEnabled
			|| a->UsingCustomCurve != b->UsingCustomCurve || a->Curve.BlackLevel != b->Curve.BlackLevel || a->Curve.BlackOutLevel != b->Curve.BlackOutLevel
			|| a->Curve.WhiteLevel != b->Curve.WhiteLevel || a->Curve.WhiteOutLevel != b->Curve.WhiteOutLevel || a->Curve.Gamma != b->Curve.Gamma
			|| a->Curve.GammaLevel != b->Curve.GammaLevel || n != b->Curve.Points.Last - b->Curve.Points.First)
		{
			return false;
		}
		for (long i = 0; i < n; i++)
		{
			if (a->Curve.Points.First[i].x != b->Curve.Points.First[i].x || a->Curve.Points.First[i].y != b->Curve.Points.First[i].y)
			{
				return false;
			}
		}
		return true;
	}

	private static unsafe bool IsCurrentDirty(CPCRomeFrame* self)
	{
		CPCPicconDB._picconitem* item = self->Current == null ? null : FindPicconEntry(self->PicconDB, self->Current->PictureControlID);
		return item != null && !SameValues(self->Current, item->Parameters);
	}

	internal static unsafe void ReleaseCurrent(CPCRomeFrame* self)
	{
		if (self->Current != null)
		{
			ReleaseParameters(self->Current, 1u);
			self->Current = null;
		}
	}

	// Makes a copy of p the current parameters.
	private static unsafe void MakeCurrent(CPCRomeFrame* self, _pcuparameters* p)
	{
		ReleaseCurrent(self);
		self->Current = AllocateParameters((std.ParametersAllocatorWrap*)null, 1ul);
		CopyConstructParameters(self->Current, p);
		PrepareParameters(self->PicconDB, self->Current, self->Version);
	}

	/// <summary>
	/// Copies the current parameters into dest (release it with ReleaseParameters(dest, 0)); -1
	/// when no entry is current.
	/// </summary>
	internal static unsafe int GetCurrentParameters(CPCRomeFrame* self, _pcuparameters* dest)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			_pcuparameters* p = self->Current;
			if (p == null)
			{
				return -1;
			}
			CopyConstructParameters(dest, p);
			PrepareParameters(self->PicconDB, dest, self->Version);
			INikonImage* image = self->ImageManager->Image;
			dest->RecordedPictureControlVersion = image == null ? 0 : image->PictureControlVersion;
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Fills list (a list the caller destroys with DestroyPicconItemList) with a copy of every entry for version 1
	/// and again for version 2, built-in entries first.
	/// </summary>
	internal static unsafe int GetStoredPictureControlList(CPCRomeFrame* self, std.PicconItemList* list)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			list->Head = BuyPicconItemNode(null, null, null);
			for (int version = 1; version <= 2; version++)
			{
				for (std.PicconItemNode* node = self->PicconDB->Items.Head->Next; node != self->PicconDB->Items.Head; node = node->Next)
				{
					CPCPicconDB._picconitem copy;
					CopyConstructPicconItem(&copy, &node->Value);
					PrepareParameters(self->PicconDB, copy.Parameters, version);
					AppendPicconNode(list, &copy);
				}
			}
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Makes entry val current. -1 (a multi-selection) keeps the current entry, back at its stored
	/// values: the app's exports of a multi-selection need valid parameters, and its unsaved edits
	/// were offered for saving before. Built-in ids go by their base code (0 reaches STANDARD).
	/// </summary>
	internal static unsafe int SetPictureControl(CPCRomeFrame* self, int val)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			CPCPicconDB._picconitem* item = FindPicconEntry(self->PicconDB, val != -1 || self->Current == null ? val : self->Current->PictureControlID);
			if (val == -1 && item == null)
			{
				return 0;
			}
			else if (item == null)
			{
				return -1;
			}
			else
			{
				MakeCurrent(self, item->Parameters);
			}
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Chooses the picture-control version; returns 1 (a warning) when the current entry has
	/// unsaved changes.
	/// </summary>
	internal static unsafe int SetPicconVersion(CPCRomeFrame* self, int val)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			bool dirty = IsCurrentDirty(self);
			self->Version = val;
			if (self->Current != null)
			{
				PrepareParameters(self->PicconDB, self->Current, val);
			}
			return dirty ? 1 : 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	internal static unsafe int GetIsCurrentPicconDirty(CPCRomeFrame* self, bool* dirty)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		*dirty = IsCurrentDirty(self);
		ReleaseAutoLock(&autoLock);
		return 0;
	}

	/// <summary>
	/// Back to the stored values of the current entry.
	/// </summary>
	internal static unsafe int ResetAllParameters(CPCRomeFrame* self)
	{
		return StoreCurrent(self, 0);
	}

	/// <summary>
	/// Overwrites the current custom entry with the current parameters and writes it.
	/// </summary>
	internal static unsafe int Save(CPCRomeFrame* self)
	{
		return StoreCurrent(self, 1);
	}

	// what 0: the stored values become current; 1: the current ones are stored (custom only).
	private static unsafe int StoreCurrent(CPCRomeFrame* self, int what)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			CPCPicconDB._picconitem* item = self->Current == null ? null : FindPicconEntry(self->PicconDB, self->Current->PictureControlID);
			if (item == null || what == 1 && item->Version <= 0)
			{
				return -1;
			}
			if (what == 0)
			{
				MakeCurrent(self, item->Parameters);
				return 0;
			}
			ReleaseParameters(item->Parameters, 0u);
			CopyConstructParameters(item->Parameters, self->Current);
			return SavePicconItem(self->PicconDB, item);
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Stores the current parameters as a new custom entry of the version (2: NP2, else NCP),
	/// which becomes current; *newId gets its id.
	/// </summary>
	internal static unsafe int SaveAsNew(CPCRomeFrame* self, int version, int* newId)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			if (self->Current == null)
			{
				return -1;
			}
			int id = NewPicconId(self->PicconDB, version);
			_pcuparameters* p = AllocateParameters((std.ParametersAllocatorWrap*)null, 1ul);
			CopyConstructParameters(p, self->Current);
			p->PictureControlID = self->Current->PictureControlID = *newId = id;
			return SavePicconItem(self->PicconDB, AddPicconItem(self->PicconDB, id, p, IntPtr.Zero));
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Renames the current custom entry (or sets its comment) and writes it at once; built-in
	/// entries and unchanged texts are left alone.
	/// </summary>
	internal static unsafe int SetPicconText(CPCRomeFrame* self, std.@string* text, bool comment)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			if (self->Current == null)
			{
				return -1;
			}
			CPCPicconDB._picconitem* item = FindPicconEntry(self->PicconDB, self->Current->PictureControlID);
			std.@string* stored = item == null ? null : comment ? &item->Parameters->Comment : &item->Parameters->Name;
			if (item == null || item->Version <= 0 || IsEqualToString(stored, text->Data))
			{
				return 0;
			}
			CopyAssignString(stored, text);
			CopyAssignString(comment ? &self->Current->Comment : &self->Current->Name, text);
			return SavePicconItem(self->PicconDB, item);
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Deletes custom entry id and its file; when it was current, no entry is current.
	/// </summary>
	internal static unsafe int DeletePiccon(CPCRomeFrame* self, int id)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			CPCPicconDB._picconitem* item = FindPicconEntry(self->PicconDB, id);
			if (item == null || item->Version <= 0)
			{
				return -1;
			}
			string path = PicconStorePath(self->PicconDB, id);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			if (self->Current != null && self->Current->PictureControlID == id)
			{
				ReleaseCurrent(self);
			}
			// The entry sits in its list node after the two links.
			std.PicconItemNode* node = (std.PicconItemNode*)((byte*)item - 16);
			node->Prev->Next = node->Next;
			node->Next->Prev = node->Prev;
			self->PicconDB->Items.Size--;
			DestroyPicconItem(item);
			delete(node);
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	internal static unsafe int SetDisplayOrder(CPCRomeFrame* self, int picconID, int order)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		CPCPicconDB._picconitem* item = FindPicconEntry(self->PicconDB, picconID);
		if (item != null)
		{
			item->DisplayOrder = order;
		}
		ReleaseAutoLock(&autoLock);
		return item != null ? 0 : -1;
	}

	internal static unsafe int SetPCEnable(CPCRomeFrame* self, bool enable)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		self->PicConManager->Enabled = enable ? 1 : 0;
		ReleaseAutoLock(&autoLock);
		return 0;
	}

	internal static unsafe int SetQuickAdjust(CPCRomeFrame* self, double val) => SetPicconValue(self, 0, val);
	internal static unsafe int SetSharpening(CPCRomeFrame* self, double val) => SetPicconValue(self, 1, val);
	internal static unsafe int SetClarity(CPCRomeFrame* self, double val) => SetPicconValue(self, 2, val);
	internal static unsafe int SetContrast(CPCRomeFrame* self, double val) => SetPicconValue(self, 3, val);
	internal static unsafe int SetBrightness(CPCRomeFrame* self, double val) => SetPicconValue(self, 4, val);
	internal static unsafe int SetSaturation(CPCRomeFrame* self, double val) => SetPicconValue(self, 5, val);
	internal static unsafe int SetHue(CPCRomeFrame* self, double val) => SetPicconValue(self, 6, val);
	internal static unsafe int SetToningSaturation(CPCRomeFrame* self, double val) => SetPicconValue(self, 7, val);
	internal static unsafe int SetSharpeningAuto(CPCRomeFrame* self, bool val) => SetPicconValue(self, 8, val ? 1 : 0);
	internal static unsafe int SetClarityAuto(CPCRomeFrame* self, bool val) => SetPicconValue(self, 9, val ? 1 : 0);
	internal static unsafe int SetContrastAuto(CPCRomeFrame* self, bool val) => SetPicconValue(self, 10, val ? 1 : 0);
	internal static unsafe int SetSaturationAuto(CPCRomeFrame* self, bool val) => SetPicconValue(self, 11, val ? 1 : 0);
	internal static unsafe int SetFilterType(CPCRomeFrame* self, int val) => SetPicconValue(self, 12, val);
	internal static unsafe int SetToning(CPCRomeFrame* self, int val) => SetPicconValue(self, 13, val);
	internal static unsafe int SetPictureControlProcess(CPCRomeFrame* self, int val) => SetPicconValue(self, 14, val);

	/// <summary>
	/// Sets a value of the current entry: 0-7 the values (kept in their range; quick adjust also
	/// moves sharpening, contrast and saturation from their stored values by as much, rounded
	/// away from zero to the step), 8-11 the auto flags of sharpening, clarity, contrast and
	/// saturation, 12 the filter, 13 the toning, 14 the process.
	/// </summary>
	private static unsafe int SetPicconValue(CPCRomeFrame* self, int which, double val)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			_pcuparameters* p = self->Current;
			if (p == null)
			{
				return -1;
			}
			if (which < 8)
			{
				_pcuvalue* v = &p->QuickAdjust + which;
				v->Value = Math.Max(v->Min, Math.Min(v->Max, val));
			}
			else if (which < 12)
			{
				(&p->IsAutoSharpeningEnabled)[which - 8] = (byte)val;
			}
			else
			{
				(which == 12 ? &p->FilterType : which == 13 ? &p->ToningType : &p->Process)[0] = (int)val;
			}
			p->IsDetailAdjustApplied |= (byte)(which > 0 && which < 14 ? 1 : 0);
			_pcuparameters* stored = which == 0 ? FindPicconEntry(self->PicconDB, p->PictureControlID)->Parameters : null;
			for (int i = 1; stored != null && i <= 5; i += 2)
			{
				if (i == 3 && p->CanSetContrast == 0 || i == 5 && p->CanSetSaturation == 0)
				{
					continue;
				}
				_pcuvalue* v = &p->QuickAdjust + i;
				double shift = CeilingMagnitude(p->QuickAdjust.Value / v->Step) * v->Step;
				v->Value = Math.Max(v->Min, Math.Min(v->Max, (&stored->QuickAdjust)[i].Value + shift));
			}
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}
}
