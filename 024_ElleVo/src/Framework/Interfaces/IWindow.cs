using Caliburn.Micro;

namespace ElleVo.Framework
{
    /// <summary>
    /// A screen that is shown in a window of its own (see <see cref="Results.Show.Window{TWindow}(object, System.Collections.Generic.IDictionary{string, object})"/>).
    /// </summary>
    public interface IWindow : IScreen
    {
    }
}
