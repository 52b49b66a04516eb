/*
 * Defines a field whose value arrives as message text. Every constructor rebuilds Field as a
 * string field from the field type, unit, culture and the reciprocal of the multiplier.
 * SetFieldString parses text into that field and stores Value only if the check passes; otherwise
 * Value is set to null.
 */
using System.Globalization;
using System.Xml.Linq;

namespace ElleVo.Common {
  public sealed class MqttFieldDefinition : FieldDefinition {
    public MqttFieldDefinition (FieldType type) {
      FieldType = type;
      UpdateField ();
    }

    public MqttFieldDefinition (MqttFieldDefinition other) : base (other) {
      UpdateField ();
    }

    public MqttFieldDefinition (XElement element) : base (element) {
      UpdateField ();
    }

    public override bool IsValid {
      get { return Field.IsValid; }
    }

    public void SetFieldString (string msg) {
      Field.SetString (msg);
      Value = IsValid ? Field.GetObjectValue () : null;
    }

    public override void UpdateField () {
      Field = FieldFactory.CreateStringField (FieldType, UnitName, 1 / Multiplier, CultureInfo);
    }

    public string Description { get; }
  }
}
