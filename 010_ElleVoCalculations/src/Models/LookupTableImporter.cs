/*
 * Reads comma-separated key,value lines from a text file into an OrderedDictionary in file order.
 * Lines with fewer than two fields or an unparsable number, such as a header, are skipped; a
 * repeated key makes Add throw.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace ElleVo.Calculations.Models
{
  internal static class LookupTableImporter
  {
    public static OrderedDictionary Import(string fileName)
    {
      var lut = new OrderedDictionary();
      using (StreamReader sr = File.OpenText(fileName))
      {
        while (!sr.EndOfStream)
        {
          var line = sr.ReadLine().Split(',');

          if (line.Length >= 2 && double.TryParse(line[(int)Fields.Key], out double key) && double.TryParse(line[(int)Fields.Value], out double value))
          {
            lut.Add(key, value);
          }
        }

      }

      return lut;
    }

    private enum Fields
    {
      Key = 0,
      Value = 1
    }
  }
}
