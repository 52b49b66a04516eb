/*
 * Keeps the in-memory list of sound velocity profiles and persists it to an XML working file. It
 * also chooses the global sound velocity from a default value, a live velocimeter reading or the
 * profiles. The velocimeter controller feeds RealTimeSoundVelocity through its NewObservation
 * event and triggers a save through its Changed event; each added profile likewise triggers a save
 * when it changes. Load reads the file through FromXElement and Save writes ToXElement back. A
 * timer can periodically pull a single-point profile from the velocimeter and add it on the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using Timer = System.Threading.Timer;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Exported to MEF under three interfaces and its own type;
    /// ISoundVelocityProfileManagementService and IProfileSummaryProvider are implemented but not
    /// exported.
    /// </summary>
    [Export(typeof(ISoundVelocityProfileProvider))]
    [Export(typeof(ISoundVelocityProfileService))]
    [Export(typeof(IRealTimeSoundVelocityProfileService))]
    [Export]
    public class SoundVelocityProfileService : ISoundVelocityProfileService, ISoundVelocityProfileManagementService, 
        ISoundVelocityProfileProvider, IProfileSummaryProvider, IRealTimeSoundVelocityProfileService
    {

        #region Public Events

        public event EventHandler<EventArgs<Speed>> GlobalSoundVelocityUpdated;

        public event EventHandler<EventArgs> Changed;

        public event EventHandler<EventArgs<SoundVelocityProfile>> SoundVelocityProfileAdded;

        public event EventHandler<EventArgs<SoundVelocityProfile>> SoundVelocityProfileRemoved;

        public event EventHandler<EventArgs<SoundVelocityProfile>> SoundVelocityProfileUpdated;

        public event EventHandler SoundVelocityProfileChanged;

        #endregion Public Events

        #region Private Fields
        /// <summary>
        /// Fallbacks used by the constructor, and by FromXElement when an element is missing; the
        /// recording values seed RecordingDepth and RecordingInteval.
        /// </summary>
        public static readonly Speed DefaultDefaultSoundVelocity = Speed.FromMetersPerSecond(1500.0);
        public static readonly Speed DefaultSigmaSoundVelocity = Speed.FromMetersPerSecond(.02);
        public static readonly Length DefaultRecordingDepth = Length.FromMetres(100.0);
        public static readonly TimeSpan DefaultRecordingInterval = TimeSpan.FromSeconds(10.0);

        /// <summary>
        /// Guards Save and the depth lookups; the list changes in AddSoundVelocityProfileAsync and
        /// RemoveSoundVelocityProfileAsync do not take it.
        /// </summary>
        private object syncLock;
        private List<SoundVelocityProfile> soundVelocityProfiles;
        private VelocimeterController velocimeterController;
        private const string DefaultFilename = "OldVelocityProfile.xml";

        private Timer recordTimer;
        private SoundVelocitySourceOptions selectedGlobalSoundVelocitySource;
        private Speed defaultSoundVelocity;

        #endregion Private Fields

        public SoundVelocityProfileService()
        {
            this.syncLock = new object();
            this.soundVelocityProfiles = new List<SoundVelocityProfile>();
            // Both this setter and the source setter below publish through
            // NotifyGlobalSoundVelocityUpdated. The source is assigned after the default value, so
            // the Default case then announces the initial 1500 m/s.
            this.DefaultSoundVelocity = DefaultDefaultSoundVelocity;
            this.RealTimeSoundVelocity = Speed.Invalid;
            this.SigmaDefaultSoundVelocity = DefaultSigmaSoundVelocity;
            this.SigmaRealTimeSoundVelocity = DefaultSigmaSoundVelocity;
            this.velocimeterController = new VelocimeterController();
            this.velocimeterController.Changed += this.VelocimeterControllerChanged;
            this.velocimeterController.NewObservation += this.VelocimeterControllerNewObs;
            this.SelectedGlobalSoundVelocitySource = SoundVelocitySourceOptions.Default;
            this.RecordingDepth = DefaultRecordingDepth;
            this.RecordingLocation = new Geographic2D(Geographic2D.Default);
            this.RecordingInteval = DefaultRecordingInterval;
        }

        #region Public Properties

        /// <summary>
        /// Exposes the live backing list, so callers that add or remove through it skip the Changed
        /// subscription and the Added and Removed events.
        /// </summary>
        public IList<SoundVelocityProfile> SoundVelocityProfiles => this.soundVelocityProfiles;

        public SoundVelocitySourceOptions SelectedGlobalSoundVelocitySource
        {
            get { return this.selectedGlobalSoundVelocitySource; }
            // Selecting Profile announces nothing; profile values are only obtained per depth
            // through GetGlobalSoundVelocity.
            set
            {
                this.selectedGlobalSoundVelocitySource = value;
                switch (value)
                {
                    case SoundVelocitySourceOptions.Default:
                        // The Default case publishes the current DefaultSoundVelocity value, so a
                        // configured default is re-announced on a source switch.
                        this.NotifyGlobalSoundVelocityUpdated(this.DefaultSoundVelocity);
                        break;
                    case SoundVelocitySourceOptions.RealTime:
                        this.NotifyGlobalSoundVelocityUpdated(this.RealTimeSoundVelocity);
                        break;
                }
            }
        }

        public Speed DefaultSoundVelocity
        {
            get { return this.defaultSoundVelocity; }
            // Setting publishes only while Default is the selected source; otherwise the value is
            // just stored.
            set
            {
                this.defaultSoundVelocity = value;
                if (this.SelectedGlobalSoundVelocitySource == SoundVelocitySourceOptions.Default)
                    this.NotifyGlobalSoundVelocityUpdated(value);
            }
        }
        public Speed SigmaDefaultSoundVelocity { get; set; }

        public Speed RealTimeSoundVelocity { get; set; }

        public Speed SigmaRealTimeSoundVelocity { get; set; }

        public VelocimeterController VelocimeterController => this.velocimeterController;

        public TimeSpan RecordingInteval { get; set; }

        public Geographic2D RecordingLocation { get; set; }

        public Length RecordingDepth { get; set; }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// This is a relative path, so the File APIs resolve it against the process's current
        /// directory.
        /// </summary>
        private string WorkingFilePath => Path.Combine("Shared\\Working", DefaultFilename);

        #endregion Private Properties

        public void Load()
        {
            // A missing file leaves the current state unchanged. Any load or parse failure is
            // swallowed, keeping whatever FromXElement had already applied before the exception.
            if (!File.Exists(this.WorkingFilePath)) return;
            try
            {
                var element = XDocument.Load(this.WorkingFilePath).Element("SoundVelocityProfiles");
                if (element != null)
                    this.FromXElement(element);
            }
            catch
            {
            }
        }

        public void OnLoaded()
        {
            this.velocimeterController.OnLoaded();
        }

        public void Unload()
        {
            if (this.velocimeterController != null)
            {
                this.velocimeterController.Changed -= this.VelocimeterControllerChanged;
                this.velocimeterController.NewObservation -= this.VelocimeterControllerNewObs;
                this.velocimeterController.Unload();
            }
            
        }
        /// <summary>
        /// Clearing the list directly raises no Removed event and leaves each profile's Changed
        /// subscription in place.
        /// </summary>
        public void OnUnloaded()
        {
            this.velocimeterController.OnUnloaded();
            this.soundVelocityProfiles.Clear();
        }

        #region Public Methods

        /// <summary>
        /// Values are applied one by one through their setters, so DefaultSoundVelocity may be
        /// announced under the old source before the stored source is restored at the end. Profiles
        /// are appended to the current list; nothing is cleared first, so loading twice duplicates
        /// them.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;

            var globalElem = element.Element("GlobalSoundVelocity");
            this.DefaultSoundVelocity = globalElem != null ? new Speed(globalElem) : DefaultDefaultSoundVelocity;
            
            var sdsvElem = element.Element("SigmaDefaultSoundVelocity");
            this.SigmaDefaultSoundVelocity = sdsvElem != null ? new Speed(sdsvElem) : DefaultSigmaSoundVelocity;

            var sssvElem = element.Element("SigmaRealTimeSoundVelocity");
            this.SigmaRealTimeSoundVelocity = sssvElem != null ? new Speed(sssvElem) : DefaultSigmaSoundVelocity;

            var velocimeterElem = element.Elements("Velocimeter").FirstOrDefault();
            if (velocimeterElem != null) this.velocimeterController.FromXElement(velocimeterElem);


            foreach (XElement e in element.Elements("SoundVelocityProfile"))
            {
                var profile = new SoundVelocityProfile(e);
                // Not awaited; its body has no await, so each profile is added and its Added event
                // raised before the next iteration.
                this.AddSoundVelocityProfileAsync(profile);
            }

            var selectedElem = element.Element("SelectedGlobalSoundVelocitySource");
            if (selectedElem != null)
            {

                // Only the exact names RealTime and Profile are recognised; any other text selects
                // Default, and a missing element keeps the current source.
                switch (selectedElem.Value)
                {
                    case "RealTime":
                        this.SelectedGlobalSoundVelocitySource = SoundVelocitySourceOptions.RealTime;
                        break;
                    case "Profile":
                        this.SelectedGlobalSoundVelocitySource = SoundVelocitySourceOptions.Profile;
                        break;
                    default:
                        this.SelectedGlobalSoundVelocitySource = SoundVelocitySourceOptions.Default;
                        break;
                }
            }

        }

        public XElement ToXElement(XName name)
        {
            var xelement = new XElement(name);

            xelement.Add(this.velocimeterController.ToXElement("Velocimeter"));
            xelement.Add(this.DefaultSoundVelocity.ToXElement("GlobalSoundVelocity"));
            xelement.Add(this.SigmaDefaultSoundVelocity.ToXElement("SigmaDefaultSoundVelocity"));
            xelement.Add(this.SigmaRealTimeSoundVelocity.ToXElement("SigmaRealTimeSoundVelocity"));

            foreach (SoundVelocityProfile profile in this.soundVelocityProfiles)
            {
                xelement.Add(profile.ToXElement("SoundVelocityProfile"));
            }
            // The enum is written through its ToString, producing the same names that FromXElement
            // matches.
            xelement.Add(new XElement("SelectedGlobalSoundVelocitySource", this.SelectedGlobalSoundVelocitySource));


            return xelement;
        }

        public void Save()
        {
            var path = this.WorkingFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            lock (this.syncLock)
            {
                // The new file is written beside the old one and then replaces it, so a failure
                // during Save leaves the old working file on disk.
                XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("4MelbeVel SVP"));
                doc.Add(this.ToXElement("SoundVelocityProfiles"));
                doc.Save(path + ".tmp");
                // File.Replace needs the destination to exist, hence the Move on the first save;
                // the null backup name keeps no copy of the previous file.
                if (File.Exists(path)) File.Replace(path + ".tmp", path, null); else File.Move(path + ".tmp", path);
            }
        }

        public async Task AddSoundVelocityProfileAsync(SoundVelocityProfile item)
        {
            // A null item is ignored. The same instance added twice appears twice and is
            // subscribed twice, so one change then raises two notifications and two saves.
            if (item == null) return;

            soundVelocityProfiles.Add(item);
            item.Changed += this.OnSoundVelocityProfileChanged;
            this.NotifySoundVelocityProfileAdded(item);
        }

        public async Task RemoveSoundVelocityProfileAsync(SoundVelocityProfile item)
        {
            if (item == null) return;

            // Clear empties the caller's profile object itself, not only its entry here. Removed
            // is raised even when the item was not in the list.
            item.Clear();
            soundVelocityProfiles.Remove(item);
            item.Changed -= this.OnSoundVelocityProfileChanged;
            this.NotifySoundVelocityProfileRemoved(item);
        }

        public Tuple<Speed, Speed> GetGlobalSoundVelocity(Length elevation)
        {
            // Each case returns a speed and its sigma as a pair. Profile and any other value fall
            // to the profile lookup, which receives elevation.Inverse() as its depth argument.
            switch (this.SelectedGlobalSoundVelocitySource)
            {
                case SoundVelocitySourceOptions.Default:

                    return new Tuple<Speed, Speed>(DefaultSoundVelocity, SigmaDefaultSoundVelocity);
                case SoundVelocitySourceOptions.RealTime:
                    return new Tuple<Speed, Speed>(RealTimeSoundVelocity, SigmaRealTimeSoundVelocity);
                default:
                    return this.GetSoundVelocity(elevation.Inverse());

            }
        }

        public Tuple<Speed, Speed> GetSoundVelocity(Length depth)
        {
            lock (this.syncLock)
            {
                // The default speed and sigma are handed to the helper together with the list,
                // under the lock so that Save cannot run at the same time.
                return SoundVelocityProfileHelpers.GetSoundVelocity(this.soundVelocityProfiles, depth, DefaultSoundVelocity, SigmaDefaultSoundVelocity);
            }
        }

        public Tuple<Speed, Speed> GetSoundVelocity(Length depth1, Length depth2)
        {
            lock (this.syncLock)
            {
                return SoundVelocityProfileHelpers.GetSoundVelocity(this.soundVelocityProfiles, depth1, depth2, DefaultSoundVelocity, SigmaDefaultSoundVelocity);
            }
        }

        public async Task UpdateSoundVelocityProfileAsync(SoundVelocityProfile soundVelocityProfile, List<SoundVelocity> changedRecords)
        {
        }

        public SoundVelocityProfile GetSoundVelocityProfile(DateTime dateTime)
        {
            return SoundVelocityProfileHelpers.GetSoundVelocityProfile(this.SoundVelocityProfiles, dateTime);
        }


        public void StartRecordingRealTime()
        {
            this.IsRecording = true;
            if (this.recordTimer == null)
            {
                // A due time of zero fires the first tick at once. The period comes from
                // RecordingInteval as read here, so later changes to it do not affect a running
                // timer. Negative intervals are clamped to 0, and a period of 0 makes the timer
                // fire only once. A second call while a timer exists only sets IsRecording.
                this.recordTimer = new Timer(Action => TimerTick(), null, 0, Math.Max(0, (int)this.RecordingInteval.TotalMilliseconds));
            }
        }

        private void TimerTick()
        {
            // Runs on a thread-pool thread; when the controller returns null, the tick does
            // nothing.
            var svp = this.VelocimeterController.GetSoundVelocityProfile(this.RecordingLocation, this.RecordingDepth, this.SigmaRealTimeSoundVelocity);
            if (svp != null)
            {
                svp.IsMultiPoint = false;
                // Invoke blocks the tick until the UI thread has added the profile, so the list
                // change and the Added event happen on the dispatcher thread.
                Application.Current.Dispatcher.Invoke(() => 
                {
                    AddSoundVelocityProfileAsync(svp);
                });              
            }
        }

        public void StopRecordingRealTime()
        {
            if (this.recordTimer != null)
            {
                // Change(-1, -1) stops further ticks, though a tick already in progress can still
                // complete and add its profile. Clearing the field lets the next
                // StartRecordingRealTime build a fresh timer.
                this.recordTimer.Change(-1, -1);
                this.recordTimer = null;
            }
            this.IsRecording = false;
        }

        public bool IsRecording { get; set; }
        #endregion Public Methods

        #region Public Notify Methods

        /// <summary>
        /// Every non-null observation updates RealTimeSoundVelocity, but it is published only while
        /// RealTime is the selected source.
        /// </summary>
        private void VelocimeterControllerNewObs(object sender, EventArgs<SpeedObservation> e)
        {
            if (e.Value != null)
            {
                this.RealTimeSoundVelocity = e.Value.Speed;
                if (this.SelectedGlobalSoundVelocitySource == SoundVelocitySourceOptions.RealTime)
                    this.NotifyGlobalSoundVelocityUpdated(this.RealTimeSoundVelocity);
            }
        }

        /// <summary>
        /// Exceptions from handlers are swallowed here and in the other Notify methods. A throwing
        /// handler also stops the later handlers in the same invocation list from running.
        /// </summary>
        public void NotifyGlobalSoundVelocityUpdated(Speed item)
        {
            try
            { GlobalSoundVelocityUpdated?.Invoke(this, new EventArgs<Speed>(item)); }
            catch { }
        }

        private void VelocimeterControllerChanged(object sender, EventArgs e)
        {
            // Save runs before Changed, so subscribers find the file already holding the new
            // velocimeter state.
            this.Save();
            this.NotifyChanged();
        }

        public void NotifyChanged()
        {
            try
            { Changed?.Invoke(this, EventArgs.Empty); }
            catch { }
        }

        public void NotifySoundVelocityProfileAdded(SoundVelocityProfile item)
        {
            try
            { SoundVelocityProfileAdded?.Invoke(this, new EventArgs<SoundVelocityProfile>(item)); }
            catch { }
        }

        public void NotifySoundVelocityProfileRemoved(SoundVelocityProfile item)
        {
            try
            { SoundVelocityProfileRemoved?.Invoke(this, new EventArgs<SoundVelocityProfile>(item)); }
            catch { }
        }

        /// <summary>
        /// The public event is a plain EventHandler, so handlers reach the profile only by casting
        /// the EventArgs to EventArgs&lt;SoundVelocityProfile&gt;.
        /// </summary>
        public void NotifySoundVelocityProfileChanged(SoundVelocityProfile item)
        {
            try
            { SoundVelocityProfileChanged?.Invoke(this, new EventArgs<SoundVelocityProfile>(item)); }
            catch { }
        }
        #endregion Public Notify Methods
        #region Private Notify Methods
        private void OnSoundVelocityProfileChanged(object sender, EventArgs e)
        {
            var soundVelocityProfile = sender as SoundVelocityProfile;
            if (soundVelocityProfile != null)
                this.NotifySoundVelocityProfileChanged(soundVelocityProfile);
            // Save runs on every change event, even when the sender is not a profile.
            this.Save();
        }
        #endregion Private Notify Methods

        /// <summary>
        /// Select is deferred, so each enumeration builds new Profile objects; compare them by Id,
        /// not by reference.
        /// </summary>
        public IEnumerable<Profile> Profiles => this.SoundVelocityProfiles.Select(s => new Profile(s.Id, s.Name));
    }

    /// <summary>
    /// An immutable id and name snapshot built by the Profiles property; renaming the source
    /// profile later does not change an existing instance.
    /// </summary>
    public class Profile : BindableObject
    {
        public Profile(Guid id, String name)
        {
            this.Id = id;
            this.Name = name;
        }

        public String Name { get; }

        public Guid Id { get; }
    }
}
