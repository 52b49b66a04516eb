/*
 * Exposes one static Strings instance, shared by every LocalizedResources object.
 */
namespace ElleVo.TimeSync.LocalizedResources;

public class LocalizedResources
{
    static readonly Strings strings = new();

    public Strings Strings
    {
        get { return strings; }
    }
}
