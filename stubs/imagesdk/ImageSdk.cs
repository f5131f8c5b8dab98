// Replaces the camera image SDK's functions the native half calls: the renderer's start-up
// state (GetRendererState/StartRenderer/IsRendererStarted) and the adjustment interfaces of an image. An image is one object serving
// all of its interfaces, so each accessor returns the image itself under that interface.
internal partial class Module1
{
	private static unsafe int* rendererState;
	private static readonly object rendererLock = new object();

	/// <summary>
	/// The renderer's state block (one int: 1 once started), made on first use.
	/// </summary>
	internal static unsafe void* GetRendererState()
	{
		lock (rendererLock)
		{
			if (rendererState == null)
			{
				rendererState = (int*)@new(sizeof(int));
				*rendererState = 0;
			}
		}
		return rendererState;
	}

	/// <summary>
	/// Starts the renderer.
	/// </summary>
	internal static unsafe void* StartRenderer()
	{
		int* state = (int*)GetRendererState();
		*state = 1;
		return state;
	}

	internal static unsafe bool IsRendererStarted(void* state)
	{
		return *(int*)state == 1;
	}

	internal static unsafe INikonImageAdjustment_Curves* QueryCurvesAdjustment(INikonImage* image) => (INikonImageAdjustment_Curves*)image;
	internal static unsafe INikonImageAdjustment_PictureControl* QueryPictureControlAdjustment(INikonImage* image) => (INikonImageAdjustment_PictureControl*)image;
	internal static unsafe INikonImageAdjustment_ExposureSettings* QueryExposureAdjustment(INikonImage* image) => (INikonImageAdjustment_ExposureSettings*)image;
	internal static unsafe INikonImageAdjustment_WhiteBalance* QueryWhiteBalanceAdjustment(INikonImage* image) => (INikonImageAdjustment_WhiteBalance*)image;
	internal static unsafe INikonImageAdjustment_Transform* QueryTransformAdjustment(INikonImage* image) => (INikonImageAdjustment_Transform*)image;
}
