/*
 * Holds a CRS code, name and kind and joins them as "name kind (code)", which ToString also
 * returns.
 */
namespace ElleVo.Geodetics {
  public class CrsDescription {
    public int CrsCode { get; set; }
    public string CrsName { get; set; }
    public string CrsKind { get; set; }

    public string Description {
      get {
        return $"{CrsName} {CrsKind} ({CrsCode})";
      }
    }

    public override string ToString() {
      return Description;
    }
  }
}
