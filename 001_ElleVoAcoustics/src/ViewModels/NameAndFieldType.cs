namespace ElleVo.Acoustics.ViewModels;

/// <summary>
/// Name and Field type class for importing soundvelocity tables.
/// </summary>
public class NameAndFieldType
{
  /// <summary>
  /// Gets or sets the name.
  /// </summary>
  public string Name { get; set; }

  /// <summary>
  /// Gets or sets the type of the field.
  /// </summary>
  public FieldTypes FieldType { get; set; }
}
