/*
 * Caliburn Screen that exposes a FixQuery and its Name for display, with no behavior of its own.
 */
using Caliburn.Micro;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    internal class FixQueryViewModel : Screen
    {
        public FixQueryViewModel(FixQuery fixQuery)
        {
            FixQuery = fixQuery;
        }

        public FixQuery FixQuery { get; }

        public string Name => FixQuery.Name;
    }
}
