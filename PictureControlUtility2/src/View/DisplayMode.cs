namespace PictureControlUtility2.View
{
    /// <summary>
    /// How the picture-control list shows its entries.
    /// </summary>
    public enum DisplayMode
    {
        Simple,
        Detailed
    }
}
