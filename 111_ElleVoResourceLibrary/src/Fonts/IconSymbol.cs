namespace ElleVo.ResourceLibrary.Fonts;

/// <summary>
/// The symbols of the icon font. Each member is one glyph: <see cref="IconSymbolExtensions.ToGlyph"/>
/// gives its character, which <see cref="IconTextBlock"/> shows in <see cref="IconTextBlock.IconFontFamily"/>.
/// </summary>
/// <remarks>
/// The glyphs sit in the Unicode private use area in the order of the members, so a member's
/// value fixes its glyph: append new members, never reorder.
/// </remarks>
public enum IconSymbol
{
    ADCPProfile,
    Anchor,
    ArticulatedBus,
    CableCounter,
    Car,
    ConnectionStatus,
    Connection_Point,
    Conversion,
    CorrectGlyph_16x,
    Crane,
    Curved_Meter,
    DangerGlyph_16x,
    Device,
    FormSettingsWheels,
    Garden,
    HeightField,
    Hydrophone,
    IconTowedBody,
    Key,
    Magnetic,
    MapPinCircle,
    NetworkManager,
    PipelineCursor,
    PipelineY,
    PortAvailabilityQuestion_16x,
    Satellite,
    SensorEye,
    ShipWheel,
    StatisticsDevices,
    TreeTable,
    User,
    fa_desktop,

    // Glyphs of the ready-made icon elements (IconAdd, IconGraph, ...).
    Add,
    File,
    Graph,
    Graph2,
    Guidance,
    Import,
    Map,
    Math,
    RangeBearing,
    RelativeElevation,
    Remove,
    Rotate3Axes,
    Tack,
    TranslateRotate,
    UpWithBar,
    Usbl,
    Vessel,
    Warning,
}
