/*
 * Tag codes stored as ushort. The values 3 through 7 are not assigned.
 */
namespace ElleVo.IODevice
{
    public enum TagType : ushort
    {
        RawDataSources = 1,
        SysToUtcOffset = 2,

        RawInputData = 8,
        RawOutputData = 16
    }
}
