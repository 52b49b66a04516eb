/*
 * Wraps a DataSource<T> together with an object that can drive that source. The one-parameter
 * class holds an IOutputInterface; the two-parameter class holds any TU and also implements
 * IControlInterface<TU>. Each static Create builds a name under the parent's Id namespace,
 * constructs the source and registers it as a child of the parent before returning it.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations
{

    public class ControllableDataSource<T> : DataSource<T> where T : Observation
    {
        /// <summary>
        /// The parent's Id is read before the child exists, so a null parent throws
        /// NullReferenceException.
        /// </summary>
        public static ControllableDataSource<T> Create(IOutputInterface ioInterface, DataSource parent, string staticName, string displayName, string description = null)
        {
            var source = new ControllableDataSource<T>(UniqueName.CreateForNamespace(parent.Id, staticName, displayName, description), ioInterface);
            parent.AddChild(source);
            return source;
        }

        public ControllableDataSource(IUniqueName source, IOutputInterface ioInterface) 
            : base(source)
        {
            OutputInterface = ioInterface;
        }

        public IOutputInterface OutputInterface { get; }
    }

    public class ControllableDataSource<T, TU> : DataSource<T>, IControlInterface<TU> where T : Observation
    {
        /// <summary>
        /// Works like the output-interface Create, but the stored object is exposed through
        /// IControlInterface&lt;TU&gt;.
        /// </summary>
        public static ControllableDataSource<T, TU> Create(TU controlInterface, DataSource parent, string staticName, string displayName, string description = null)
        {
            var source = new ControllableDataSource<T, TU>(UniqueName.CreateForNamespace(parent.Id, staticName, displayName, description), controlInterface);
            parent.AddChild(source);
            return source;
        }

        public ControllableDataSource(IUniqueName source, TU controlInterface)
            : base(source)
        {
            ControlInterface = controlInterface;
        }

        public TU ControlInterface { get; }

    }
}
