// Replaces the camera (PTP) link: the enumeration of the cameras connected over USB that
// dotNetPTPControl asks for. No camera link exists here, so it reports none.
internal partial class Module1
{
	internal static uint GetPtpDeviceCount()
	{
		return 0u;
	}
}
