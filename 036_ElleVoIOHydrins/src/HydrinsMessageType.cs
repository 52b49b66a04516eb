/*
 * Lists the four message formats the Hydrins input can be read as.
 */
namespace ElleVo.IO.Hydrins
{
   public enum HydrinsMessageType
   {
      TAH,
      SubB,
      StdBin,
      TmsCcvImbat
   }
}
