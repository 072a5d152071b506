namespace LeftImage.Enums
{
    /// <summary>
    /// Which image formats a check accepts.
    /// </summary>
    public enum FormatSupport
    {
        /// <summary>
        /// File is JPEG, GIF, PNG, BITMAP
        /// </summary>
        WebImage,

        /// <summary>
        /// File is any System.Drawing.[supported types]
        /// </summary>
        AnyImage
    }
}
