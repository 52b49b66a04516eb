namespace ElleVo.Common.Ais
{
    /// <summary>
    /// The navigational status of an AIS position report (ITU-R M.1371, 4 bits).
    /// </summary>
    public enum AisNavigationStatus
    {
        UnderwayUsingEngine = 0,
        AtAnchor = 1,
        NotUnderCommand = 2,
        RestrictedManoeuverability = 3,
        ConstrainedByDraught = 4,
        Moored = 5,
        Aground = 6,
        EngagedInFishing = 7,
        UnderwaySailing = 8,
        ReservedHsc = 9,
        ReservedWig = 10,
        Reserved11 = 11,
        Reserved12 = 12,
        Reserved13 = 13,
        AisSartActive = 14,
        NotDefined = 15
    }
}
