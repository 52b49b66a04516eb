/*
 * Reference to a server-side calibration. Its database id, name and finalized flag are all set
 * only at construction.
 */
using ElleVo.Common.ViewModel;

namespace ElleVo.UsblCal.RemoteControl.Client
{
    public class UsblCalReference : BindableObject
    {
        public UsblCalReference(int databaseId, string name, bool isFinalized)
        {
            DatabaseId = databaseId;
            Name = name;
            IsFinalized = isFinalized;
        }

        public int DatabaseId { get; }

        public string Name { get; }

        public bool IsFinalized { get; }
    }
}
