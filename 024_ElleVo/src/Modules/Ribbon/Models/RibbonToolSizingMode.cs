namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// ImageOnly is the first member, with value 0, so an unset field or
    /// default(RibbonToolSizingMode) means image only.
    /// </summary>
    public enum RibbonToolSizingMode
    {
        /// <summary>
        /// The tool only displays its image.  The text is not displayed.
        /// </summary>
        ImageOnly,
        /// <summary>
        /// The tool displays its image, and the text is displayed alongside.
        /// The image is the normal size.
        /// </summary>
        ImageAndTextNormal,
        /// <summary>
        /// The tool displays its image, and the text is displayed alongside.
        /// The image is twice the normal size.
        /// </summary>
        ImageAndTextLarge
    }
}
