/*
 * Describes a tide station: its stored position fields, a list of time-stamped tide records and
 * the lookup that turns a time into a tide height. Geographic2D and Projected2D are built from
 * Latitude, Longitude and HorzSRID on every access, and the setter writes back into those three
 * fields. FindTide picks one of three searches that share a first step: locate the first record at
 * or after the requested time, rejecting times after the last record or more than TimeSearchLimit
 * before the first. The nearest record, a straight line between two neighbours, or a polynomial
 * through up to four neighbours then gives the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.NavViewCore.Tides;

public sealed partial class TideStation : BindableObject, IUniqueName
{
    /// <summary>
    /// The constructor runs first, so None has an empty record list; the initializer then
    /// overwrites its Id and Name.
    /// </summary>
    public static readonly TideStation None = new()
    {
        Id = Guid.Empty,
        TideStationId = 0,
        Name = "None",
    };

    public TideStation()
    {
        Id = Guid.NewGuid();
        TideRecords = [];
        // The default name uses local time to the second, e.g. Station-143005 at 14:30:05.
        Name = "Station-" + DateTime.Now.ToString("HHmmss");
        Description = string.Empty;
        Latitude = 0;
        Longitude = 0;
        HorzSRID = 0;
        Elevation = Length.FromDepth(0);
    }

    [Key]
    public int TideStationId { get; set; }
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public int HorzSRID { get; set; }
    public int VertSRID { get; set; }
    public bool IsUsed { get; set; }
    public TideStationType StationType { get; set; }
    /// <summary>
    /// Not mapped: the position is stored only through Latitude, Longitude and HorzSRID, and
    /// assigning null resets all three to zero.
    /// </summary>
    [NotMapped] public Geographic2D Geographic2D { 
        get => new Geographic2D(Latitude, Longitude, HorzSRID);
        set {
            if (value != null) {
                Latitude = value.Lat.DecimalDegrees;
                Longitude = value.Lon.DecimalDegrees;
                HorzSRID = value.CrsCode;
            } else {
                Latitude = 0;
                Longitude = 0;
                HorzSRID = 0;
            }
        }
    }
    [NotMapped] public Projected2D Projected2D
    {
        get { return Geographic2D.ToProjected2D(); }
    } 
    [NotMapped] public Length Elevation { get; set; }
    public List<TideRecord> TideRecords { get; set; }

    public bool HasTideInRange(DateTime time) => time >= MinTime && time <= MaxTime;
    /// <summary>
    /// With no records MinTime is DateTime.MaxValue and MaxTime is DateTime.MinValue, so
    /// HasTideInRange returns false for any time.
    /// </summary>
    public DateTime MinTime => TideRecords.Any() ? TideRecords.Min(t => t.DateTimeUtc) : DateTime.MaxValue;
    public DateTime MaxTime => TideRecords.Any() ? TideRecords.Max(t => t.DateTimeUtc) : DateTime.MinValue;
   
    /// <summary>
    /// Shared by all stations and writable, so changing it alters every search in the process.
    /// </summary>
    public static TimeSpan TimeSearchLimit = TimeSpan.FromMinutes(30);

    /// <summary>
    /// Each search method reads the records passed in here.
    /// </summary>
    public Length FindTide(DateTime timeStamp, List<TideRecord> records, TimeSearchMethod method)
    {
        return method switch
        {
            TimeSearchMethod.UseNearest => ClosestTide(timeStamp, records),
            TimeSearchMethod.Linear => InterpolateLinear(timeStamp, records),
            TimeSearchMethod.Polynomial => InterpolatePolynomial(timeStamp, records),
            _ => throw new ArgumentOutOfRangeException(nameof(method), method, null)
        };
    }

    public Length FindTide(DateTime timeStamp, TimeSearchMethod method)
    {
        return method switch
        {
            TimeSearchMethod.UseNearest => ClosestTide(timeStamp, TideRecords),
            TimeSearchMethod.Linear => InterpolateLinear(timeStamp, TideRecords),
            TimeSearchMethod.Polynomial => InterpolatePolynomial(timeStamp, TideRecords),
            _ => throw new ArgumentOutOfRangeException(nameof(method), method, null)
        };
    }

    /// <summary>
    /// Relies on the records being sorted by DateTimeUtc ascending; the index search and the
    /// neighbour pairing both assume it.
    /// </summary>
    private Length ClosestTide(DateTime timeStamp, List<TideRecord> records)
    {
        // Gives the first record timed at or after timeStamp; -1 means the time is after every
        // record.
        var index = records.FindIndex(i => i.DateTimeUtc >= timeStamp && (timeStamp - i.DateTimeUtc) <= TimeSearchLimit);
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException("Tide timestamp outside of available range");
        }

        // A time before the first record is accepted only within TimeSearchLimit: with records
        // from 10:00, a query at 09:45 returns the 10:00 tide and a query at 09:20 throws.
        if (index == 0)
        {
            if (records.First().DateTimeUtc - timeStamp > TimeSearchLimit)
            {
                throw new ArgumentOutOfRangeException("Tide timestamp outside of available range");
            }

            return records.First().Tide;
        }

        var A = records[index - 1];
        var B = records[index];
        // See if first is closer than second...
        var len1 = timeStamp - A.DateTimeUtc;
        var len2 = B.DateTimeUtc - timeStamp;

        // Ties go to the later record: with A at 10:00, B at 10:10 and a query at 10:05, B's tide
        // is returned.
        return len1 < len2 ? A.Tide : B.Tide;
    }

    private Length InterpolateLinear(DateTime timeStamp, List<TideRecord> records)
    {
        var index = records.FindIndex(i => i.DateTimeUtc >= timeStamp && (timeStamp - i.DateTimeUtc) <= TimeSearchLimit);
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException("Tide timestamp outside of available range");
        }

        if (index == 0)
        {
            if (records.First().DateTimeUtc - timeStamp > TimeSearchLimit)
            {
                throw new ArgumentOutOfRangeException("Tide timestamp outside of available range");
            }

            return records.First().Tide;
        }

        var x = timeStamp.Ticks;
        var A = records[index - 1];
        var B = records[index];
        // Straight line from A to B by elapsed ticks, with records ascending by time: 1.0 m at
        // 10:00 and 2.0 m at 10:10 give 1.4 m at 10:04.
        return (B.Tide - A.Tide) * (x - A.DateTimeUtc.Ticks) / (B.DateTimeUtc.Ticks - A.DateTimeUtc.Ticks) +
               A.Tide;
    }

    private Length InterpolatePolynomial(DateTime timeStamp, List<TideRecord> records)
    {
        // xValues = timeStamp's as ticks.
        long xValue = timeStamp.Ticks;
        int numPoints = 4;
        int index = records.FindIndex(i => i.DateTimeUtc >= timeStamp && (timeStamp - i.DateTimeUtc) <= TimeSearchLimit);
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException("Tide timestamp outside of available range");
        }

        if (index == 0)
        {
            if (records.First().DateTimeUtc - timeStamp > TimeSearchLimit)
            {
                throw new ArgumentOutOfRangeException("Tide timestamp outside of available range");
            }

            return records.First().Tide;
        }

        // Get points surrounding xValue.
        var some = records.Skip(index - numPoints / 2).Take(numPoints).ToList();
        numPoints = some.Count();
        // Set up working arrays
        var yValues = some.Select(s => s.Tide.Metres).ToArray();
        var xValues = some.Select(s => s.DateTimeUtc.Ticks).ToArray();
        // Interpolate!
        for (var k = 1; k <= numPoints - 1; k++)
        {
            for (var j = 0; j <= numPoints - 1 - k; j++)
            {
                yValues[j] = ((xValue - xValues[j + k]) * yValues[j] + (xValues[j] - xValue) * yValues[j + 1]) /
                             (xValues[j] - xValues[j + k]);
            }
        }

        return Length.FromMetres(yValues[0]);
    }

    #region Changed
    public event EventHandler<EventArgs> Changed;
    /// <summary>
    /// Raises Changed with empty arguments; with no subscribers nothing happens.
    /// </summary>
    public void NotifyChanged()
    {
        Changed?.Invoke(this, EventArgs.Empty);
    }
    #endregion

}
