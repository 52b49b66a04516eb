/*
 * Chooses how PromptReload handles a logbook file changed on disk.
 */
namespace ElleVo.Logbook.ViewModels
{
    internal enum ReloadMethod
    {
        Ignore,
        Auto,
        Prompt
    }
}
