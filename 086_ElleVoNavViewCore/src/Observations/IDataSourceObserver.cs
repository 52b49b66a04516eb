/*
 * Observer of a typed data source, with Load and Unload steps.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IDataSourceObserver<T> where T : Observation {
        DataSource<T> DataSource { get; }
        void Load();

        void Unload();
    }
}
