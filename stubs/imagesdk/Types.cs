// Replaces the camera image SDK's declarations: its allocator namespace, picture-control and
// white-balance enums, and its interfaces. An image is one object serving all its interfaces, so
// each INikon* name that also has an IBellerio* name is that same type.
global using INikonImage = IBellerioImage;
global using INikonImageAdjustment_ExposureSettings = IBellerioImageAdjustment_ExposureSettings;
global using nikon_render_data = pcu.CPCURenderedData;

internal partial struct IBellerioImage { }
internal struct IBellerioImageAdjustment_ExposureSettings { }
internal struct INikonImageLoadService { }
internal struct INikonImageRenderService { }
internal struct INikonDebayerService { }
internal struct INikonFilterComposer { }
internal struct INikonStockFilterComposerService { }
internal struct INikonImageAdjustment_PictureControl { }
internal struct INikonImageAdjustment_WhiteBalance { }
internal struct INikonImageAdjustment_Transform { }
internal struct INikonImageAdjustment_Curves { }

namespace bellerio
{
	internal struct image_lock { }
	internal struct image_adjust { }

	namespace abstract_allocator
	{
		internal struct default_allocator { }
		internal enum priority_type { normal }
		internal enum lock_type { read_write }
		internal enum allocation_status { available }
	}

	namespace picture_control_defs
	{
		internal enum picture_control_id_type { standard, neutral, neutral_bw, portrait, marine, flat, muted, sepia, blue_green, cyanotype, dark_yellow }
	}

	namespace wb_adjustment_definitions
	{
		internal enum method_type { manual, uc, wizard, preset, direct, speed, legacy, standard }
		internal enum temperature_type { temp3500k, temp3600k, temp4500k, temp4600k, temp4700k, temp5100k, temp5500k, temp6000k, temp6100k, temp6200k, temp6300k, temp6400k }
	}
}
