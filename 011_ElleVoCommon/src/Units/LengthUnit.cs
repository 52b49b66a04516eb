using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum LengthUnit
    {
        Metre,

        /// <summary>
        /// International foot
        /// </summary>
        /// <remarks>
        /// EPSG:9002
        /// 0.3048 * x m
        ///
        /// "has been the definition of the International Foot used by the United States Coast and Geodetic Survey (USC&GS) since July 1, 1959.
        /// Formerly it was defined as 0.3048006096 meters, which was actually the Clarke Foot. The two definitions differ by less than 2 ppm,
        /// which can be disregarded for practical purposes." (ellipsoid.f in USC&GS HPGN  program package (1987))
        /// The last update of the HPGN program package was dated September 22, 1997.
        /// </remarks>
        Foot,

        /// <summary>
        /// U.S. Survey Foot
        /// </summary>
        /// <remarks>
        /// EPSG:9003
        /// British Imperial 1865 - 1922: 1 yard = 36/39.37 m = 0.9144018288 m, 1 ft = 1/3 yd
        /// </remarks>
        UsSurveyFoot,
        
        /// <summary>
        /// Millimetre, International standard unit of length using SI prefixes kilo, centi, milli, micro, ...
        /// </summary>
        /// <remarks>
        /// ISO 80000-1:2009
        /// </remarks>
        Millimetre,

        /// <summary>
        /// Centimetre, International standard unit of length using SI prefixes kilo, centi, milli, micro, ...
        /// </summary>
        /// <remarks>
        /// ISO 80000-1:2009
        /// </remarks>
        Centimetre,
        
        /// <summary>
        /// Kilometre, International standard unit of length using SI prefixes kilo, centi, milli, micro, ...
        /// </summary>
        /// <remarks>
        /// ISO 80000-1:2009
        /// </remarks>
        Kilometre,

        /// <summary>
        /// Inch
        /// </summary>
        /// <remarks>
        /// ISO 80000-1:2009
        /// </remarks>
        Inch,

        /// <summary>
        /// Fathom
        /// </summary>
        /// <remarks>
        /// EPSG:9014
        /// British Admirality 1933: 1 fathom = 6 x 1.829999024 m = 10.97999414 m. 1 fathom = 6 ft, 1 mile = 1760 yd
        /// </remarks>
        Fathom,

        /// <summary>
        /// International nautical mile
        /// </summary>
        /// <remarks>
        /// EPSG:9030
        /// 1852 * x m
        /// Has been the definition of the nautical mile used by the United States since July 1, 1959; it is also the length used by most nations.
        /// Before 1 July 1959 the United States used different values, the Great Britain nautical mile
        /// of 6080 ft. was used until 1954. (ellipsoid.f in USC&GS HPGN program package (1987))
        /// The last update of the HPGN program package was dated September 22, 1997.
        /// </remarks>
        NauticalMile,

        /// <summary>
        /// Statute mile
        /// </summary>
        /// <remarks>
        /// EPSG:9093
        /// British Imperial: 1 mile = 1,760 yards, 1 furlong = 10 ch = 220 yd, 1 yard = 0.9144 m
        /// </remarks>
        StatuteMile,

        /// <summary>
        /// Yard Sears
        /// </summary>
        /// <remarks>
        /// EPSG:9040
        /// British legal metre: 1 yard = 1/25.4 x 40 / 39.36 x 1.000000172 = 0.91439841406 m
        /// </remarks>
        YardSears,

        /// <summary>
        /// Foot Sears 1922
        /// </summary>
        /// <remarks>
        /// EPSG:9041
        /// Cape: 1 foot = 12/25.4 x 40/39.36 x 1.000000172 = 0.30479947135 m
        /// </remarks>
        FootSears,
        
        /// <summary>
        /// Chain Sears
        /// </summary>
        /// <remarks>
        /// EPSG:9042
        /// British legal metre: 1 chain = 100 links; 1 link = 1/25.4 x 792/39.36 x 1.000000172 = 0.20116667938 m
        /// </remarks>
        ChainSears,
        
        /// <summary>
        /// Decimetre, International standard unit of length using SI prefixes kilo, centi, milli, micro, ...
        /// </summary>
        /// <remarks>
        /// ISO 80000-1:2009
        /// </remarks>
        Decimetre,
        
        /// <summary>
        /// Clarke's Foot
        /// </summary>
        /// <remarks>
        /// EPSG:9005
        /// British 1936: 1 yard = 1.0000135965 * 36 / 39.37 m
        /// </remarks>
        ClarkesFoot,

        /// <summary>
        /// German legal metre
        /// </summary>
        /// <remarks>
        /// EPSG:9031
        /// Modern German: 1 m = 1 m
        /// </remarks>
        GermanLegalMetre,

        /// <summary>
        /// US survey chain
        /// </summary>
        /// <remarks>
        /// EPSG:9033
        /// 20.116840233680 * x m
        /// </remarks>
        USSurveyChain,

        /// <summary>
        /// Clarke's Yard
        /// </summary>
        /// <remarks>
        /// EPSG:9037
        /// British 1936: 1 yard = 36 / 39.37 m
        /// </remarks>
        ClarkesYard,

        /// <summary>
        /// Clarke's Link
        /// </summary>
        /// <remarks>
        /// EPSG:9039
        /// British 1936: 1 yard = 36 / 39.37 m, 1 link = 7.92 in
        /// </remarks>
        ClarkesLink,

        /// <summary>
        /// Yard Benoit 1895 B/C/D
        /// </summary>
        /// <remarks>
        /// EPSG:9060
        /// http://matrix.eionet.europa.eu/snapshot/forum/436/message/839
        /// </remarks>
        YardBenoitB,

        /// <summary>
        /// Foot Benoit 1895 B/C/D
        /// </summary>
        /// <remarks>
        /// EPSG:9061
        /// Belgian legal 1884-present: Yard = 0.914398736 m
        /// </remarks>
        FootBenoitB,
        
        /// <summary>
        /// Chain Benoit 1895 B/C/D
        /// </summary>
        /// <remarks>
        /// EPSG:9062
        /// </remarks>
        ChainBenoitB,

        /// <summary>
        /// Indian foot
        /// </summary>
        /// <remarks>
        /// EPSG:9080
        /// Clarke 1865 in m: 1 link = 0.01 Gunters Chain = 9.9 in = 0.2514704028 m
        /// </remarks>
        IndianFoot,

        /// <summary>
        /// Indian yard
        /// </summary>
        /// <remarks>
        /// EPSG:9084
        /// Indian: 1 yard = 3 ft
        /// </remarks>
        IndianYard,

        /// <summary>
        /// Gold Coast foot
        /// </summary>
        /// <remarks>
        /// EPSG:9094
        /// 3 x 0.3048 * x (Gold Coast (late 20C) - 1629).
        /// Colonial, approximately 109.9999998573 cm
        /// The Gold Coast Legal Yard = 0.9144067047094
        /// </remarks>
        GoldCoastFoot,

        /// <summary>
        /// Yard
        /// </summary>
        /// <remarks>
        /// EPSG:9096
        /// Tanzanian 1941-present: 1 link = 0.660520833 m = 6,068 Rhodesian link at Belgian Congo = 22 International feet at Northern Rhodesia, 22000000/21943049 yards at Tanzania
        /// </remarks>
        Yard,

        /// <summary>
        /// Chain
        /// </summary>
        /// <remarks>
        /// EPSG:9097
        /// Tanzanian 1941-present: 1 link = 0.660520833 m = 6,068 Rhodesian link at Belgian Congo = 22 International feet at Northern Rhodesia, 22000000/21943049 yards at Tanzania
        /// </remarks>
        Chain,

        /// <summary>
        /// Link
        /// </summary>
        /// <remarks>
        /// EPSG:9098
        /// Tanzanian 1941-present: 1 link = 0.660520833 m = 6,068 Rhodesian link at Belgian Congo = 22 International feet at Northern Rhodesia, 22000000/21943049 yards at Tanzania
        /// </remarks>
        Link,

        /// <summary>
        /// Foot (Sears 1922 truncated)
        /// </summary>
        /// <remarks>
        /// EPSG:9300
        /// 1 foot = 0.3047994715 m = 12 link; 1 link = 0.0253999559 m = 792/3125 link
        /// </remarks>
        FootSearsT,

        /// <summary>
        /// Chain (Sears 1922 truncated)
        /// </summary>
        /// <remarks>
        /// EPSG:9301
        /// 1 chain = 20.11684023368047-18 m = 100 link; 1 link = 0.2011684023368047-18 m
        /// </remarks>
        ChainSearsT,

        /// <summary>
        /// Link (Sears 1922 truncated)
        /// </summary>
        /// <remarks>
        /// EPSG:9302
        /// </remarks>
        LinkSearsT,

        // Other names for the metre and kilometre, used by callers written against them.
        Meter = Metre,
        Meters = Metre,
        Kilometers = Kilometre,
        Metres = Metre,

        /// <summary>
        /// No known unit. It has no row in LengthUnits.Units, so it is outside the range of the
        /// table-indexed members and must not be converted.
        /// </summary>
        Unknown = -1
    }

    /// <summary>
    /// Values are EPSG length unit codes, except Decimetre and Inches, which fall outside the EPSG
    /// 9xxx range.
    /// </summary>
    public enum LengthUoMCode
    {
        Metre = 9001,
        Foot = 9002,       
        UsSurveyFoot = 9003,

        ClarkesFoot = 9005,
        Fathom = 9014,
        NauticalMile = 9030,
        GermanLegalMetre = 9031,

        USSurveyChain = 9033,

        Kilometre = 9036,
        ClarkesYard = 9037,
        ClarkesLink = 9039,
        
        YardSears = 9040,
        FootSears = 9041,
        ChainSears = 9042,

        YardBenoitB = 9060,
        FootBenoitB = 9061,
        ChainBenoitB = 9062,

        IndianFoot = 9080,
        IndianYard = 9084,
        StatuteMile = 9093,
        GoldCoastFoot = 9094,

        Yard = 9096,
        Chain = 9097,
        Link = 9098,

        FootSearsT = 9300,
        ChainSearsT = 9301,
        LinkSearsT = 9302,
   

        /// <summary>
        /// These codes sit outside the EPSG 9xxx range; keep them unique across the UoM enums.
        /// </summary>
        Millimetre=1025,
        Centimetre=1033,
        Decimetre=32770,
        
        Inches = 32771
    }
}
