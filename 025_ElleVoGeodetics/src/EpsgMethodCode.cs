namespace ElleVo.Geodetics
{
    /// <summary>
    /// EPSG coordinate operation method codes; the values must match the registry's numbers, as
    /// CoordinateOperationMethod.Create switches on them.
    /// </summary>
    public enum EpsgMethodCode
    {
        Position_Vector = 1033,
        Molodensky_Badekas = 1034,
        Molodensky_Badekas_Geog_3D = 1039,
        Abridged_Molodensky = 9605,
        NADCON = 9613,
        NTv2 = 9615,
        Molodensky_Badekas_Geog_2D = 9636
    }
}
