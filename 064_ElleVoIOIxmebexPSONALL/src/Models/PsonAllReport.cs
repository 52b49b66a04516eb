/*
 * Holds one configured vehicle entry: an id, a vehicle name and an offset, plus a display Name, a
 * Key and a DataSource built from them. It can be created from values, from values plus an
 * existing data source, or from an XML element. Publish pushes a decoded
 * IxmebexPSONALLDataSentence and its observations into that data source, and ToXElement writes the
 * entry back in the form the XML constructor reads.
 */
using ElleVo.IO.IxmebexPSONALL.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Interfaces;
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ElleVo.IO.IxmebexPSONALL.Models
{
  /// <summary>
  /// PsonAllReport
  /// </summary>
  public class PsonAllReport : Common.Interfaces.IUniqueName
  {
    #region ctor
    /// <summary>
    /// ctor
    /// </summary>
    public PsonAllReport(Guid id, string name, string offset)
    {
      this.Id = id;

      VehicleName = name;
      VehicleOffset = offset;

      // Key always shows the offset in brackets, even when it is empty: name "Vehicle" with offset
      // "2" gives "Vehicle (2)", and a null offset gives "Vehicle ()".
      Key = CreateUniqueName(VehicleName, VehicleOffset);

      // Name, unlike Key, adds the offset only when it is non-empty: "Vehicle" with "2" gives
      // "Vehicle,2", and "Vehicle" with no offset gives "Vehicle".
      StringBuilder sb = new StringBuilder(VehicleName);
      if (!string.IsNullOrEmpty(VehicleOffset))
      {
        sb.Append(",");
        sb.Append(VehicleOffset);
      }

      this.Name = sb.ToString();

      // Every report gets its own data source bound to the PSONALL sentence type, so each vehicle
      // publishes separately.
      DataSource = DataSourceFactory.CreateForDataSentence(this, typeof(IxmebexPSONALLDataSentence), null);
    }

    /// <summary>
    /// ctor
    /// </summary>
    public PsonAllReport(Guid id, string name, string offset, DataSource dataSource) :
      this(id, name, offset)
    {
      // The chained constructor has already created a default data source, and the supplied one
      // replaces it; null is rejected so Publish never runs against a missing data source.
      if (dataSource == null)
        throw new ArgumentNullException();

      DataSource = dataSource;
    }

    /// <summary>
    /// ctor
    /// </summary>
    public PsonAllReport(XElement element)
      : this((Guid)element.Attribute(XName.Get("Id")),
            (string)element.Attribute(XName.Get("Name")),
            (string)element.Attribute(XName.Get("Offset")))
    {
    }
    #endregion

    #region IXSerializable Members
    /// <summary>
    /// Writes the same Id, Name and Offset attributes that the XElement constructor reads. The Name
    /// attribute holds VehicleName, not the combined Name, so reading it back rebuilds Name and Key
    /// the same way.
    /// </summary>
    public XElement ToXElement(XName name)
    {
      return new XElement(name,
        new XAttribute(XName.Get("Id"), this.Id),
        new XAttribute(XName.Get("Name"), this.VehicleName),
        new XAttribute(XName.Get("Offset"), this.VehicleOffset));
    }
    #endregion

    #region Properties
    public Guid Id { get; private set; }
    /// <summary>
    /// Name
    /// </summary>
    public string Name
    {
      get;
      private set;
    }

    /// <summary>
    /// Description
    /// </summary>
    public string Description
    {
      get;
      set;
    }

    /// <summary>
    /// Vehicle Name
    /// </summary>
    public string VehicleName
    {
      get;
      private set;
    }

    /// <summary>
    /// Vehicle Offset
    /// </summary>
    public string VehicleOffset
    {
      get;
      private set;
    }

    /// <summary>
    /// Key
    /// </summary>
    public string Key
    {
      get;
      private set;
    }

    /// <summary>
    /// DataSource
    /// </summary>
    public DataSource DataSource
    {
      get;
      private set;
    }
    #endregion

    #region Methods
    public void Publish(IxmebexPSONALLDataSentence psonallSentence)
    {
      // The sentence is published before the observations taken from it, in the order its
      // Observations list gives.
      DataSource.PublishDataSentence(psonallSentence);

      foreach (Observation observation in psonallSentence.Observations)
      {
        DataSource.PublishObservation(observation);
      }
    }

    public override int GetHashCode()
    {
      // Combines the hashes of the display Name and the offset with XOR.
      return this.Name.GetHashCode() ^
            this.VehicleOffset.GetHashCode();
    }

    public override string ToString()
    {
      return this.Name;
    }
    #endregion

    #region Static Methods

    /// <summary>
    /// Used for Key, for example "Boat" and "A" give "Boat (A)".
    /// </summary>
    public static string CreateUniqueName(string name, string offset)
    {
      return string.Format("{0} ({1})", name, offset);
    }
    #endregion
  }
} // end namespace
