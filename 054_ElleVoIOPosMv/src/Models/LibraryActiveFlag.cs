/*
 * A byte-sized two-state flag; any other byte value casts without a name.
 */
namespace ElleVo.IO.PosMv.Models;

public enum LibraryActiveFlag : byte
{
    NotActive = 0,
    Active = 1,
}
