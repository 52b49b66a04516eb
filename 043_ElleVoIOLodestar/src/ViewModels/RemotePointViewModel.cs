/*
 * Edits one Lodestar remote point, its Fwd/Stbd/Down offsets, rotation angles and remote-heave
 * settings, on a private copy of the point's configuration. Each bound property reads and writes
 * that copy, so nothing reaches the device until SaveChangesAsync applies the copy and reloads a
 * fresh one from the model; RevertChanges simply reloads. RemoteHeaveTypeVM pairs a heave-type
 * value with its display label for the selection list.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class RemoteHeaveTypeVM : BindableObject
    {
        public RemoteHeaveTypeVM(RemoteHeaveType rm, string label)
        {
           RemoteHeave = rm;
           Name = label;
        }

        public RemoteHeaveType RemoteHeave { get; }

        public string Name { get;}
    }

    internal class RemotePointViewModel : SaveableScreenAsync
    {
        public RemotePointViewModel(LodestarRemotePoint point) : base(DialogButtons.None)
        {
            var remoteHeaveOptions = new BindableCollection<RemoteHeaveTypeVM>();
            remoteHeaveOptions.Add(new RemoteHeaveTypeVM(RemoteHeaveType.FULL, "Full"));
            remoteHeaveOptions.Add(new RemoteHeaveTypeVM(RemoteHeaveType.ROT, "Rotation"));
            RemoteHeaveOptions = remoteHeaveOptions;
            Point = point;
            UpdateFromModel();
        }

        public LodestarRemotePoint Point { get; }
        public LodestarRemotePointConfig Config { get; private set; }

        /// <summary>
        /// The point whose id is "0" is displayed as "0-CRP"; every other point shows its id
        /// unchanged.
        /// </summary>
        public string Name => Config.Id == "0" ? "0-CRP" : Config.Id;

        /// <summary>
        /// Fwd, Stbd and Down map to the config's X, Y and Z; the angle properties below map
        /// heading to C, roll to A and pitch to B. Setters write and notify on every assignment,
        /// with no equality check.
        /// </summary>
        public Length Fwd
        {
            get => Config.X;
            set
            {
                Config.X = value;
                NotifyOfPropertyChange(nameof(Fwd));
            }
        }

        public Length Stbd
        {
            get => Config.Y;
            set
            {
                Config.Y = value;
                NotifyOfPropertyChange(nameof(Stbd));
            }
        }

        public Length Down
        {
            get => Config.Z;
            set
            {
                Config.Z = value;
                NotifyOfPropertyChange(nameof(Down));
            }
        }

        public Angle HeadingRotAngle
        {
            get => Config.C;
            set
            {
                Config.C = value;
                NotifyOfPropertyChange(nameof(HeadingRotAngle));
            }
        }

        public Angle RollAngle
        {
            get => Config.A;
            set
            {
                Config.A = value;
                NotifyOfPropertyChange(nameof(RollAngle));
            }
        }

        public Angle PitchAngle
        {
            get => Config.B;
            set
            {
                Config.B = value;
                NotifyOfPropertyChange(nameof(PitchAngle));
            }
        }

        public bool FilterEnabled
        {
            get => Config.RemoteHeaveFilter;
            set
            {
                Config.RemoteHeaveFilter = value;
                NotifyOfPropertyChange(nameof(FilterEnabled));
            }
        }

        public BindableCollection<RemoteHeaveTypeVM> RemoteHeaveOptions { get; }

        public RemoteHeaveType RemoteHeaveType
        {
            get => Config.RemoteHeaveType;
            set
            {
                Config.RemoteHeaveType = value;
                NotifyOfPropertyChange(nameof(RemoteHeaveType));
            }
        }

        public string Id => Config.Id;

        public bool CanChangeLAMA => Point.CanChangeLAMA;

        protected override void OnInitialize()
        {
            // Reloaded again on initialize so the screen starts from the model's state at
            // activation rather than at construction.
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // A new copy is made from the point's current configuration and Refresh re-raises
            // every binding, so the view follows the replaced object.
            Config = new LodestarRemotePointConfig(Point.Config);
            Refresh();
        }

        /// <summary>
        /// Change detection relies on the config type's Equals, comparing the working copy with the
        /// model's configuration.
        /// </summary>
        public override bool HasChanges()
            => !Config.Equals(Point.Config);

        public override async Task SaveChangesAsync()
        {
            // The copy is reloaded only after the apply completes; if it throws, the edited copy
            // is kept and the exception goes to the caller.
            await Point.ApplyConfigAsync(Config);
            UpdateFromModel();
        }

        public override void RevertChanges()
            => UpdateFromModel();
    }
}
