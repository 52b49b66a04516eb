namespace ElleVo.DataArchive.RemoteControl.Client.ViewModels
{
    /// <summary>A database of the remote station, as a selection list shows it.</summary>
    public class RemoteDatabaseViewModel
    {
        public RemoteDatabaseViewModel(RemoteDatabase model)
        {
            Model = model;
        }

        public RemoteDatabase Model { get; }

        public override string ToString() => Model.Name;
    }

    /// <summary>A recording session of a remote database, as a selection list shows it.</summary>
    public class RemoteSessionViewModel
    {
        public RemoteSessionViewModel(RemoteSession model)
        {
            Model = model;
        }

        public RemoteSession Model { get; }

        public override string ToString() => Model.Name;
    }
}
