/*
 * Keeps a frame's preview adjustments in one unmanaged record. CreatePreviewAdjustmentManager
 * allocates and zeroes it, then fills a 17-entry white-balance list and a 6-entry Active
 * D-Lighting list whose captions are resource keys. Each setter runs its change through
 * ChangePreviewAdjustments, which holds the frame's mutex, and the numeric setters clamp to the
 * constants below. HandOnPreviewAdjustments pushes the state to the image before rendering, and
 * GetAdjustmentPreview copies it, with the lists and ranges, into a managed snapshot under the
 * same lock.
 */
using System;
using System.Collections.Generic;

namespace pcu
{
	// The preview adjustments (exposure, white balance, Active D-Lighting, rotation) of the loaded
	// image. A part that is not enabled renders as the image was shot.
	internal unsafe struct CPreviewAdjustmentManager
	{
		// The exposure adjustment of the loaded image.
		public IBellerioImageAdjustment_ExposureSettings* ExposureSettings;
		public byte ExposureEnabled;
		/// <summary>
		/// Kept within ExposureMin..ExposureMax by SetAdjustmentExposure, so 3.5 is stored as 2.0.
		/// </summary>
		public double Exposure;
		public byte WhiteBalanceEnabled;
		// 0..16, see WbMethodFromValue; 0 = as shot.
		public int WhiteBalanceType;
		/// <summary>
		/// Clamped to 2500..10000 by its own setter; SetAdjustmentWhiteBalanceType also overwrites
		/// it with the chosen type's preset temperature in kelvin.
		/// </summary>
		public int WhiteBalanceTemperature;
		public double WhiteBalanceTint;
		public byte ADLEnabled;
		// 0 = unchanged (the image's own, ADLUnchangedValue), 1 = off, then stronger levels.
		public int ADL;
		public int ADLUnchangedValue;
		public byte RotationEnabled;
		// Clockwise: 0, 90, 180 or 270.
		public int Rotation;
		// The white-balance types and Active D-Lighting levels offered, captions being resource
		// keys: IDS_PCU_WB_<METHOD> (a preset: IDS_PCU_WB_PRESET_<K>K) and IDS_PCU_ADL_<LEVEL>.
		public std.WbItemVector WhiteBalanceItems;
		public std.AdlItemVector ADLItems;
	}
}

internal partial class Module1
{
	/// <summary>
	/// The clamp ranges of the setters, also reported as the min and max fields of
	/// GetAdjustmentPreview's snapshot.
	/// </summary>
	private const double ExposureMin = -2.0, ExposureMax = 2.0;
	private const int TemperatureMin = 2500, TemperatureMax = 10000;
	private const double TintMin = -10.0, TintMax = 10.0;

	// The Active D-Lighting levels by value; captions are IDS_PCU_ADL_<NAME>.
	private static readonly string[] ADLNames = { "UNCHANGED", "OFF", "LOW", "NORMAL", "HIGH", "EXTRA_HIGH" };

	internal static unsafe pcu.CPreviewAdjustmentManager* CreatePreviewAdjustmentManager()
	{
		// Raw memory from @new; it is zeroed right after, so the item vectors start with null
		// pointers before the lists are built.
		pcu.CPreviewAdjustmentManager* self = (pcu.CPreviewAdjustmentManager*)@new((ulong)sizeof(pcu.CPreviewAdjustmentManager));
		*self = default;
		self->ADLUnchangedValue = 1;
		ResetPreviewAdjustments(self);
		std.WbItemVector* wb = &self->WhiteBalanceItems;
		// Reserves exactly 17 slots: First == Last marks the list empty, the loop advances Last
		// once per value 0..16, and End marks the capacity it then reaches.
		wb->First = wb->Last = AllocateWbItems(null, 17);
		wb->End = wb->First + 17;
		for (int v = 0; v <= 16; v++, wb->Last++)
		{
			// The caption key follows the method's name, and a preset also carries its kelvin, so
			// a value with temperature type temp5100k gets IDS_PCU_WB_PRESET_5100K.
			bellerio.wb_adjustment_definitions.method_type method = WbMethodFromValue(self, v);
			wb->Last->WhiteBalanceType = v;
			SetCaption(&wb->Last->caption, "IDS_PCU_WB_" + method.ToString().ToUpperInvariant() + (method == bellerio.wb_adjustment_definitions.method_type.preset ? "_" + Kelvin(WbTemperatureFromValue(self, v)) + "K" : ""));
		}
		std.AdlItemVector* adl = &self->ADLItems;
		// One item per ADLNames entry, with ADL equal to its index and captions
		// IDS_PCU_ADL_UNCHANGED through IDS_PCU_ADL_EXTRA_HIGH.
		adl->First = adl->Last = AllocateAdjItems(null, (ulong)ADLNames.Length);
		adl->End = adl->First + ADLNames.Length;
		for (int v = 0; v < ADLNames.Length; v++, adl->Last++)
		{
			adl->Last->ADL = v;
			SetCaption(&adl->Last->caption, "IDS_PCU_ADL_" + ADLNames[v]);
		}
		return self;
	}

	/// <summary>
	/// A null manager is ignored; the two lists are destroyed before the record itself because
	/// their headers live inside it.
	/// </summary>
	internal static unsafe void DestroyPreviewAdjustmentManager(pcu.CPreviewAdjustmentManager* self)
	{
		if (self != null)
		{
			DestroyWbItemVector(&self->WhiteBalanceItems);
			DestroyAdlItemVector(&self->ADLItems);
			delete(self);
		}
	}

	/// <summary>
	/// The temperature in kelvin of a preset: temp5100k gives 5100.
	/// </summary>
	internal static int Kelvin(bellerio.wb_adjustment_definitions.temperature_type type)
	{
		// Takes the four characters after the "temp" prefix of the enum name: temp5100k gives
		// "5100" and so 5100; without four digits there, int.Parse throws.
		return int.Parse(type.ToString().Substring(4, 4));
	}

	// Changes the preview adjustments under the frame's lock; -1 for no frame (after Dispose).
	private static unsafe int ChangePreviewAdjustments(pcu.CPCRomeFrame* self, Action<IntPtr> change)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			// The manager goes through as an IntPtr because pointer types cannot be generic type
			// arguments; each caller casts it back inside its lambda.
			change((IntPtr)self->PreviewAdjustmentManager);
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	internal static unsafe int SetAdjustmentEnableExposure(pcu.CPCRomeFrame* self, bool val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->ExposureEnabled = (byte)(val ? 1 : 0));
	internal static unsafe int SetAdjustmentExposure(pcu.CPCRomeFrame* self, double val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->Exposure = Math.Max(ExposureMin, Math.Min(ExposureMax, val)));
	internal static unsafe int SetAdjustmentEnableWhiteBalance(pcu.CPCRomeFrame* self, bool val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->WhiteBalanceEnabled = (byte)(val ? 1 : 0));
	internal static unsafe int SetAdjustmentWhiteBalanceTemperature(pcu.CPCRomeFrame* self, int val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->WhiteBalanceTemperature = Math.Max(TemperatureMin, Math.Min(TemperatureMax, val)));
	internal static unsafe int SetAdjustmentWhiteBalanceTint(pcu.CPCRomeFrame* self, double val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->WhiteBalanceTint = Math.Max(TintMin, Math.Min(TintMax, val)));
	internal static unsafe int SetAdjustmentEnableADL(pcu.CPCRomeFrame* self, bool val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->ADLEnabled = (byte)(val ? 1 : 0));
	internal static unsafe int SetAdjustmentADL(pcu.CPCRomeFrame* self, int val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->ADL = val);
	internal static unsafe int SetAdjustmentEnableRotation(pcu.CPCRomeFrame* self, bool val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->RotationEnabled = (byte)(val ? 1 : 0));
	internal static unsafe int SetAdjustmentRotation(pcu.CPCRomeFrame* self, int val) => ChangePreviewAdjustments(self, pa => ((pcu.CPreviewAdjustmentManager*)pa)->Rotation = val);

	/// <summary>
	/// Choosing a type moves the temperature to the type's own and the tint to 0.
	/// </summary>
	internal static unsafe int SetAdjustmentWhiteBalanceType(pcu.CPCRomeFrame* self, int val) => ChangePreviewAdjustments(self, p =>
	{
		pcu.CPreviewAdjustmentManager* pa = (pcu.CPreviewAdjustmentManager*)p;
		pa->WhiteBalanceType = val;
		// WbTemperatureFromValue gives the type's preset and Kelvin turns it into a number, so the
		// temperature starts from the type's own value.
		pa->WhiteBalanceTemperature = Kelvin(WbTemperatureFromValue(pa, val));
		pa->WhiteBalanceTint = 0.0;
	});

	/// <summary>
	/// The clockwise turn the preview is rendered with.
	/// </summary>
	internal static unsafe int PreviewRotation(pcu.CPreviewAdjustmentManager* self)
	{
		return self->RotationEnabled != 0 ? self->Rotation : 0;
	}

	/// <summary>
	/// Hands the adjustments and the picture control parameters (null: the camera's own) to the
	/// image before it is rendered.
	/// </summary>
	internal static unsafe void HandOnPreviewAdjustments(pcu.CPreviewAdjustmentManager* self, INikonImage* image, pcu._pcuparameters* parameters)
	{
		// Exposure goes to the settings object held in the record; the other three adjustment
		// objects are fetched from the image on each call.
		ImageSdkSetExposure(self->ExposureSettings, self->ExposureEnabled != 0, self->Exposure);
		// Passes the type's preset temperature, the user-set temperature and tint, and the enabled
		// flag.
		ImageSdkSetWhiteBalance(GetWhiteBalanceAdjustment(image), self->WhiteBalanceEnabled != 0, WbMethodFromValue(self, self->WhiteBalanceType), WbTemperatureFromValue(self, self->WhiteBalanceType), self->WhiteBalanceTemperature, self->WhiteBalanceTint);
		ImageSdkSetRotation(GetTransformAdjustment(image), PreviewRotation(self));
		// With Active D-Lighting disabled, 0 is passed, the value the ADL field calls unchanged.
		ImageSdkSetPictureControl(GetPictureControlAdjustment(image), parameters, self->ADLEnabled != 0 ? self->ADL : 0);
	}

	/// <summary>
	/// Never null; valid once an image is loaded.
	/// </summary>
	internal static unsafe pcu.MANGAGE_ADJUSTMENT_PREVIEW_DATA GetAdjustmentPreview(pcu.CPCRomeFrame* self)
	{
		if (self == null)
		{
			// A null frame gets an empty snapshot: isValidParameters false and both lists null.
			return new pcu.MANGAGE_ADJUSTMENT_PREVIEW_DATA();
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			pcu.CPreviewAdjustmentManager* pa = self->PreviewAdjustmentManager;
			// The items are copied into managed objects, so the snapshot keeps no pointer into the
			// record once the lock is released.
			List<pcu.MANAGED_WB_ITEMINFO> wbList = new List<pcu.MANAGED_WB_ITEMINFO>();
			for (pcu._wbiteminfo* p = pa->WhiteBalanceItems.First; p < pa->WhiteBalanceItems.Last; p++)
			{
				wbList.Add(new pcu.MANAGED_WB_ITEMINFO { WhiteBalanceType = p->WhiteBalanceType, caption = new string(p->caption.Data) });
			}
			List<pcu.MANAGED_ADL_ITEMINFO> adlList = new List<pcu.MANAGED_ADL_ITEMINFO>();
			for (pcu._adliteminfo* p = pa->ADLItems.First; p < pa->ADLItems.Last; p++)
			{
				adlList.Add(new pcu.MANAGED_ADL_ITEMINFO { ADL = p->ADL, caption = new string(p->caption.Data) });
			}
			// Both isValidParameters and CanEnableADL follow whether an image is loaded; Rotation
			// is the stored value even when rotation is disabled.
			bool loaded = self->ImageManager->Image != null;
			return new pcu.MANGAGE_ADJUSTMENT_PREVIEW_DATA
			{
				isValidParameters = loaded,
				Rotation = pa->Rotation,
				Exposure = pa->Exposure,
				Exposure_min = ExposureMin,
				Exposure_max = ExposureMax,
				availableTypeList = wbList,
				WhiteBalanceType = pa->WhiteBalanceType,
				WhiteBalanceTemperature = pa->WhiteBalanceTemperature,
				WhiteBalanceTemperature_min = TemperatureMin,
				WhiteBalanceTemperature_max = TemperatureMax,
				WhiteBalanceTint = pa->WhiteBalanceTint,
				WhiteBalanceTint_min = TintMin,
				WhiteBalanceTint_max = TintMax,
				availableADLList = adlList,
				ADL = pa->ADL,
				ADLUnchangedValue = pa->ADLUnchangedValue,
				CanEnableADL = loaded,
			};
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Captions go into fresh allocator slots, so the string is zeroed first; SetStringText starts
	/// by clearing it and needs a valid empty value.
	/// </summary>
	private static unsafe void SetCaption(std.@string* caption, string key)
	{
		*caption = default;
		SetStringText(caption, key);
	}
}
