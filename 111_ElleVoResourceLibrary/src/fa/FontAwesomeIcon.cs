namespace ElleVo.ResourceLibrary.fa;

/// <summary>
/// The icons of the FontAwesome font. <see cref="None"/> draws nothing; every other member is one
/// glyph, see <see cref="FontAwesomeIconExtensions.ToGlyph"/>.
/// </summary>
/// <remarks>
/// The glyphs sit in the Unicode private use area in the order of the members, so a member's
/// value fixes its glyph: append new members, never reorder.
/// </remarks>
public enum FontAwesomeIcon
{
    None = 0,
    AddressCard,
    AlarmClock,
    Ban,
    Building,
    CheckCircle,
    Circle,
    Cog,
    Database,
    DraftingCompass,
    Exchange,
    ExclamationTriangle,
    FaAnchorSolid,
    FaBullseyeSolid,
    FaGlobe,
    FaMapO,
    FileExcelOutline,
    FileImageOutline,
    Fingerprint,
    HandPaperOutline,
    Image,
    Landmark,
    LayerGroup,
    Link,
    List,
    MapPin,
    PlayCircle,
    Question,
    Route,
    Ruler,
    Scissors,
    Search,
    SearchMinus,
    SearchPlus,
    Share,
    Square,
    TimesCircle,
    VideoCamera,
    bullseye,
}
