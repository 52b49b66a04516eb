/*
 * Rewrites a user expression into code text in three passes, in this order: each [name] becomes
 * GetValue("name"), minus signs get spaces around them, and ABS becomes Math.Abs.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ElleVo.Common {
  public class ExpressionFormatters {
    public static string ProcessExpression (string text) {
      return MakeValidAbs (PadMinus (MakeValidExpression (text)));
    }

    public static IEnumerable<string> ExtractVariables (string expression) {
      const string pattern = @"\[(.*?)\]";

      var matchCollection = Regex.Matches (expression, pattern, RegexOptions.None, System.TimeSpan.FromSeconds (1));

      foreach (Match match in matchCollection) {
        yield return match.Value.TrimStart (new [] { '[' }).TrimEnd (new[] { ']' });
      }
    }

    static string MakeValidExpression (string expression) {
      const string pattern = @"\[(.*?)\]";

      // For example, "[a]-ABS([b])" becomes " GetValue("a") -ABS( GetValue("b") )" after this
      // pass.
      return Regex.Replace (expression, pattern, match => {
        return " GetValue(\""+match.Groups[1].Value+"\") ";
      });
    }

    static string PadMinus (string expression) {
      // The regex matches a whole GetValue("...") call first and returns it unchanged, so a minus
      // inside a variable name is never padded. The ABS pass relies on the same method.
      const string pattern = @"GetValue\("".*?""\)|-";

      return Regex.Replace (expression, pattern, match => {
        return match.Value == "-" ? " - " : match.Value;
      });
    }

    static string MakeValidAbs (string expression) {
      const string pattern = @"GetValue\("".*?""\)|ABS";

      return Regex.Replace (expression, pattern, match => {
        return match.Value == "ABS" ? "Math.Abs" : match.Value;
      });
    }
  }
}
