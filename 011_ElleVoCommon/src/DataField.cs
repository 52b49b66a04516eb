/*
 * Field is the shared base for named values that carry a Guid, and it writes that identity as XML
 * attributes. DataField<T> turns a byte array into a typed value through a converter the caller
 * supplies, and judges that value with a check the caller also supplies. Callers pass bytes to
 * SetData and then read Value, IsValid or GetStringValue. Setting Value does not raise
 * ValueChanged; callers raise it through NotifyValueChanged.
 */
using System;
using System.Xml.Linq;

using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common {
  public abstract class Field : IField, IUniqueName {
    public abstract bool IsValid { get; }

    public abstract object GetObjectValue ();
    public abstract string GetStringValue ();

    public Field () {
      Id = System.Guid.NewGuid ();
      Name = "Field";
      Description = string.Empty;
    }

    public Field (XElement element) {
      // The explicit Guid conversion throws if the Id attribute is missing or malformed, whereas
      // Name and Description fall back to defaults.
      Id = (System.Guid) element.Attribute ("Id");
      Name = XLinq.GetAttributeValue (element, "Name", "Field");
      Description = XLinq.GetAttributeValue (element, "Description", string.Empty);
    }

    public virtual XElement ToXElement (XName xName) {
      var retVal = new XElement (xName);

      retVal.Add (new XAttribute ("Id", Id));
      retVal.Add (new XAttribute ("Name", Name));
      retVal.Add (new XAttribute ("Description", Description));
      return retVal;
    }

    public System.Globalization.CultureInfo CultureInfo { get; set; }
    public double ScaleFactor { get; set; }
    public string UnitName { get; set; }
    public System.Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }

    public virtual void SetString (string dataString) { }
    public virtual void SetData (byte [] data) { }
  }

  public class DataField<T> : Field, IDataField<T> {
    byte [] data;

    Func<T, bool> validChecker;

    public DataField (Func<byte [], T> function, Func<T, bool> validChecker) {
      DataToValue = function;
      this.validChecker = validChecker;
    }

    public bool IsBigEndian { get; set; }

    public T Value { get; set; }
    public Func<byte [], T> DataToValue { get; set; }

    public override bool IsValid {
      get { return validChecker (Value); }
    }

    public override object GetObjectValue () {
      return Value;
    }

    /// <summary>
    /// Keeps the raw bytes for GetData and converts them straight away, so any exception from the
    /// converter reaches the caller.
    /// </summary>
    public override void SetData (byte [] data) {
      this.data = data;
      Value = DataToValue (data);
    }

    public byte [] GetData () {
      return data;
    }

    public T GetValue () {
      return Value;
    }

    public void SetValue (T value) {
      Value = value;
    }

    public override string GetStringValue () {
      // For a value-type T this null test is always false, so "--" appears only for reference or
      // nullable types.
      return Value == null ? "--" : Value.ToString ();
    }

    public event EventHandler<EventArgs<T>> ValueChanged;

    public void NotifyValueChanged (T newValue) {
      // The local copy makes the null check and the call use the same delegate. A handler
      // exception is swallowed, which also skips any handlers after it in the invocation list.
      var eh = ValueChanged;
      if(eh != null) {
        try {
          eh (this, new EventArgs<T> (newValue));
        } catch {
        }
      }
    }
  }
}
