namespace PictureControlUtility2
{
    /// <summary>
    /// Active D-Lighting levels as the engine numbers them: 0 means "as shot" (the image's own
    /// value), 1 is off, higher values are stronger.
    /// </summary>
    public enum ActiveDLightingValue
    {
        OFF = 1
    }
}
