namespace LeftImage.Enums
{
    /// <summary>
    /// Which part of the image is kept when cropping to a smaller size.
    /// </summary>
    public enum CropAnchorPosition
    {
        /// <summary>
        /// Anchors the crop at the top of the image'
        /// </summary>
        Top,

        /// <summary>
        /// Anchors the crop at the center of the image'
        /// </summary>
        Center,

        /// <summary>
        /// Anchors the crop at the bottom of the image'
        /// </summary>
        Bottom,

        /// <summary>
        /// Anchors the crop at the left of the image'
        /// </summary>
        Left,

        /// <summary>
        /// Anchors the crop at the right of the image'
        /// </summary>
        Right
    }
}
