/*
 * Holds the persisted settings of a predicted-position calculation: a display name, six input data
 * source Guids, and a list of look-ahead times that each carry their own Id. Both classes
 * deep-copy through copy constructors, round-trip through XML and compare by value. The
 * calculation matches live TimeReferences to TimeReferenceConfig entries by that Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Calculations.PredictedPosition.Models;

internal class TimeReferenceConfig : IEquatable<TimeReferenceConfig>
{
    /// <summary>
    /// Defaults to one minute ahead, with a name describing that offset.
    /// </summary>
    public TimeReferenceConfig(Guid id)
    {
        Id = id;
        Name = "t + 60s";
        Description = string.Empty;
        Time = TimeSpan.FromMinutes(1);
    }

    /// <summary>
    /// The copy keeps the Id, so an edited copy still matches its live TimeReference when the
    /// calculation joins by Id.
    /// </summary>
    public TimeReferenceConfig(TimeReferenceConfig other)
    {
        Id = other.Id;
        Name = other.Name;
        Description = other.Description;
        Time = other.Time;
    }

    /// <summary>
    /// The Id attribute is required, since casting a missing XAttribute to Guid throws; Name,
    /// Description and Time fall back to the defaults when their elements are absent. Time is read
    /// in the XmlConvert duration form that ToXElement writes, e.g. PT1M.
    /// </summary>
    public TimeReferenceConfig(XElement element)
        : this((Guid)element.Attribute("Id"))
    {
        Name = (string)element.Element("Name") ?? Name;
        Description = (string)element.Element("Description") ?? Description;
        Time = (TimeSpan?)element.Element("Time") ?? Time;
    }

    public Guid Id { get; }
    public string Name { get; set; }
    public string Description { get; set; }
    public TimeSpan Time { get; set; }

    public XElement ToXElement(XName name)
        => new XElement(name,
                        new XAttribute("Id", Id),
                        new XElement("Name", Name),
                        new XElement("Description", Description),
                        new XElement("Time", Time));

    /// <summary>
    /// Compares all four fields; PredictedPositionConfig.Equals relies on it through SequenceEqual.
    /// </summary>
    public bool Equals(TimeReferenceConfig other)
        => Id == other.Id
        && Name == other.Name
        && Description == other.Description
        && Time == other.Time;
}

internal class PredictedPositionConfig : IEquatable<PredictedPositionConfig>
{
    /// <summary>
    /// All six source Guids start as Guid.Empty and the list starts empty, so a new calculation has
    /// no configured inputs and publishes no predictions.
    /// </summary>
    public PredictedPositionConfig()
    {
        Name = "Predicted Position";
        Geographic2DDataSourceId = Guid.Empty;
        HeadingDataSourceId = Guid.Empty;
        LinearVelocityDataSourceId = Guid.Empty;
        LinearAccelerationDataSourceId = Guid.Empty;
        AngularVelocityDataSourceId = Guid.Empty;
        AngularAccelerationDataSourceId = Guid.Empty;
        TimeReferences = new List<TimeReferenceConfig>();
    }

    /// <summary>
    /// Copies each TimeReferenceConfig as well, so editing the copy's entries leaves the original
    /// list untouched.
    /// </summary>
    public PredictedPositionConfig(PredictedPositionConfig other)
    {
        Name = other.Name;
        Geographic2DDataSourceId = other.Geographic2DDataSourceId;
        HeadingDataSourceId = other.HeadingDataSourceId;
        LinearVelocityDataSourceId = other.LinearVelocityDataSourceId;
        LinearAccelerationDataSourceId = other.LinearAccelerationDataSourceId;
        AngularVelocityDataSourceId = other.AngularVelocityDataSourceId;
        AngularAccelerationDataSourceId = other.AngularAccelerationDataSourceId;
        TimeReferences = other.TimeReferences.Select(i => new TimeReferenceConfig(i)).ToList();
    }

    /// <summary>
    /// The TimeReferences element is written only when the list is non-empty; FromXElement treats
    /// its absence as nothing to add.
    /// </summary>
    public XElement ToXElement(XName name)
    {
        XElement element = new(name,
                               new XElement("Name", Name),
                               new XElement("Geographic2DDataSourceId", Geographic2DDataSourceId),
                               new XElement("HeadingDataSourceId", HeadingDataSourceId),
                               new XElement("LinearVelocityDataSourceId", LinearVelocityDataSourceId),
                               new XElement("LinearAccelerationDataSourceId", LinearAccelerationDataSourceId),
                               new XElement("AngularVelocityDataSourceId", AngularVelocityDataSourceId),
                               new XElement("AngularAccelerationDataSourceId", AngularAccelerationDataSourceId));

        if (TimeReferences.Any())
        {
            XElement timeReferences = new("TimeReferences");

            foreach (TimeReferenceConfig i in TimeReferences)
            {
                timeReferences.Add(i.ToXElement("TimeReference"));
            }

            element.Add(timeReferences);
        }

        return element;
    }

    /// <summary>
    /// A null element leaves the config as it is. Name is taken as read, becoming null when
    /// missing, while each Guid keeps its current value when its element is absent.
    /// </summary>
    public void FromXElement(XElement element)
    {
        if (element is null)
        {
            return;
        }

        Name = (string)element.Element("Name");
        Geographic2DDataSourceId = (Guid?)element.Element("Geographic2DDataSourceId") ?? Geographic2DDataSourceId;
        HeadingDataSourceId = (Guid?)element.Element("HeadingDataSourceId") ?? HeadingDataSourceId;
        LinearVelocityDataSourceId = (Guid?)element.Element("LinearVelocityDataSourceId") ?? LinearVelocityDataSourceId;
        LinearAccelerationDataSourceId = (Guid?)element.Element("LinearAccelerationDataSourceId") ?? LinearAccelerationDataSourceId;
        AngularVelocityDataSourceId = (Guid?)element.Element("AngularVelocityDataSourceId") ?? AngularVelocityDataSourceId;
        AngularAccelerationDataSourceId = (Guid?)element.Element("AngularAccelerationDataSourceId") ?? AngularAccelerationDataSourceId;

        XElement timeReferences = element.Element("TimeReferences");
        if (timeReferences is not null)
        {
            // Entries are appended to the current list; one that fails to parse, such as one with
            // no Id, is skipped and the rest still load.
            foreach (XElement i in timeReferences.Elements("TimeReference"))
            {
                try
                {
                    TimeReferences.Add(new TimeReferenceConfig(i));
                }
                catch { }
            }
        }
    }

    public string Name { get; set; }
    public Guid Geographic2DDataSourceId
    {
        get;
        set;
    }
    public Guid HeadingDataSourceId
    {
        get;
        set;
    }
    public Guid LinearVelocityDataSourceId
    {
        get;
        set;
    }
    public Guid LinearAccelerationDataSourceId
    {
        get;
        set;
    }
    public Guid AngularVelocityDataSourceId
    {
        get;
        set;
    }
    public Guid AngularAccelerationDataSourceId
    {
        get;
        set;
    }
    public List<TimeReferenceConfig> TimeReferences { get; set; }

    /// <summary>
    /// Equal only when the name, all six Guids and the time references match, with the time
    /// references also in the same order.
    /// </summary>
    public bool Equals(PredictedPositionConfig other)
    {
        if (other is null)
        {
            return false;
        }

        return Name == other.Name
            && Geographic2DDataSourceId == other.Geographic2DDataSourceId
            && HeadingDataSourceId == other.HeadingDataSourceId
            && LinearVelocityDataSourceId == other.LinearVelocityDataSourceId
            && LinearAccelerationDataSourceId == other.LinearAccelerationDataSourceId
            && AngularVelocityDataSourceId == other.AngularVelocityDataSourceId
            && AngularAccelerationDataSourceId == other.AngularAccelerationDataSourceId
            && TimeReferences.SequenceEqual(other.TimeReferences);
    }
}
