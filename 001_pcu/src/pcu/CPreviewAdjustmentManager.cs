namespace pcu
{
	// The preview adjustments (exposure, white balance, Active D-Lighting) of the loaded image.
	internal unsafe struct CPreviewAdjustmentManager { public IBellerioImageAdjustment_ExposureSettings* ExposureSettings; }
}
