/*
 * Keeps a cache of the INS configuration, one parsed sentence per setting, filled by async Get/Set
 * pairs that all go through one IIxBlueRequester. Each pair awaits the sentence type's static
 * GetAsync or SetAsync and stores the returned sentence in a property or a keyed dictionary. It
 * traces the outcome, and on an exception it either rethrows or returns false, as stopOnError
 * chooses. QueryAllStateAsync runs most Gets in sequence, 100 ms apart, to fill the cache.
 * Synchronous query methods read it, mapping a missing sentence to a fallback such as
 * Engineering3D.Invalid, Port.None or Filter.Off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.Models
{

    /// <summary>
    /// A representation of the full state of the Ixsea Ins that can by kept object and navigation views can decides how and where this information is used
    /// this information is accessed in the multi-threaded kernel and user modes
    /// </summary>
    public class InsState
    {
        /// <summary>
        /// Every request and command in this class goes through this one requester. It is set once
        /// in the constructor and passed to each sentence type's static GetAsync, SetAsync or
        /// SendCommandAsync; the static factories at the end never use it.
        /// </summary>
        private readonly IIxBlueRequester requester;

        /// <summary>
        /// Default for every method's timeOut parameter and for QueryAllStateAsync's per-request
        /// timeout. The value is handed unchanged to the sentence types, so a sweep of N requests
        /// can wait up to N times this amount, plus the pauses between requests.
        /// </summary>
        private const double defaultTimeoutMS = 1000d;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="requester">The request object that will get the Ins state</param>
        public InsState(IIxBlueRequester requester)
        {
            // The requester is stored as given, with no null check here.
            this.requester = requester;

            // The six keyed caches are created up front so the lookup helpers further down can
            // call Keys.Contains, TryGetValue and Count without null checks. The single-sentence
            // properties stay null until their Get or Set succeeds, which is why every helper that
            // reads one tests for null first.
            UsblLeverArmSentences = new System.Collections.Generic.Dictionary<UsblBeacon, UsblLeverArmSentence>();
            // Filled by GetUsblFilterAsync and SetUsblFilterAsync, keyed by the beacon carried in
            // each reply. ObservedPositionSource, PositionFilterState and NumberOfUsblBeacons read
            // it.
            UsblFilterSentences = new System.Collections.Generic.Dictionary<UsblBeacon, UsblFilterSentence>();
            // Compared in size with the filter dictionary by NumberOfUsblBeacons. It is also the
            // source for UsblPort and UsblCode.
            UsblInterfaceSentences = new System.Collections.Generic.Dictionary<UsblBeacon, UsblInterfaceSentence>();
            // Keyed by Port. Every *Protocol() helper resolves a device's port first and then
            // looks that port up here, and BaudRate(port) and Protocol(port) read it directly.
            InputPortConfigurationSentences = new System.Collections.Generic.Dictionary<Port, InputPortConfigurationSentence>();
            // Feeds DeviceType(port) and Device(port), which both report Device.None for a port
            // that has no entry yet.
            InputDeviceSelectionSentences = new System.Collections.Generic.Dictionary<Port, InputDeviceSelectionSentence>();
            // Feeds IpInputMode(port), IpAddress(port) and IpPort(port), each with its own
            // fallback for a port with no entry.
            InputIPConfigurationSentences = new System.Collections.Generic.Dictionary<Port, InputIPConfigurationSentence>();
        }

        #region Firmware 

        /// <summary>
        /// Assigned only by GetFirmwareAsync in this class. ConfigSentenceFactory builds the same
        /// type when split[2] matches it, but it does not store the result here.
        /// </summary>
        public TextConfigSentence TextConfigSentence { get; private set; }

        /// <summary>
        /// This is the template for every Get and Set below. On success the property is replaced
        /// and true is returned. On any exception the message is traced; the exception is then
        /// rethrown if stopOnError is true, otherwise false is returned and the property keeps its
        /// previous value.
        /// </summary>
        public async Task<bool> GetFirmwareAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The type is qualified with its namespace so the call reaches the sentence type's
                // static GetFirmwareAsync. The assignment only runs after the await completes, so
                // a failed request never clears a value fetched earlier.
                TextConfigSentence = await DataSentences.TextConfigSentence.GetFirmwareAsync(requester, timeOut);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Firmware info Request Failed: " + ex.Message);
                // A bare throw rethrows the original exception with its stack trace. Inside
                // QueryAllStateAsync this makes the first failure end the whole sweep when
                // stopOnError is true.
                if (stopOnError) throw;
                return false;
            }
            return true;

        }
        #endregion Firmware

        #region StartConfig

        /// <summary>
        /// Read by StartMode(), which reports StartConfig.ImmediateRun while this is still null.
        /// </summary>
        public StartConfigSentence StartConfigSentence { get; private set; }

        public async Task<bool> GetStartConfigAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Here StartConfigSentence names the type, not the property. When a simple name
                // matches both a property and that property's type, C# resolves a static member
                // access on it to the type, so this calls the type's static GetAsync; every
                // same-named section below relies on the same rule.
                StartConfigSentence = await StartConfigSentence.GetAsync(requester, timeOut);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Start Config Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        public async Task<bool> SetStartConfigAsync(StartConfig config, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Caches the sentence that SetAsync returns, rather than building one from the
                // config argument. StartMode() therefore reports whatever that returned sentence
                // holds.
                StartConfigSentence = await StartConfigSentence.SetAsync(requester, config, timeOut);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Set Start Config Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion StartConfig

        #region PhinseZeroVelocityUpdate

        /// <summary>
        /// Null until GetPhinsZeroVelocityUpdateAsync or SetPhinsZeroVelocityUpdateAsync succeeds.
        /// ConfigSentenceFactory can also construct this type, with the raw bytes attached, without
        /// storing it here.
        /// </summary>
        public PhinsZeroVelocityUpdateSentence ZeroVelocityUpdateSentence { get; private set; }

        /// <summary>
        /// Reads the cached ZUPT mode without making a request. Before any successful Get or Set it
        /// answers PhinsZuptMode.None instead of dereferencing the null sentence.
        /// </summary>
        public PhinsZuptMode GetZuptMode()
        {
            return ZeroVelocityUpdateSentence != null ? ZeroVelocityUpdateSentence.PhinsZuptMode : PhinsZuptMode.None;
        }

        /// <summary>
        /// Like the firmware and start-config Gets, this one writes a trace line only on failure,
        /// not on success.
        /// </summary>
        public async Task<bool> GetPhinsZeroVelocityUpdateAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                ZeroVelocityUpdateSentence = await PhinsZeroVelocityUpdateSentence.GetAsync(requester, timeOut);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("ZUPT config Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        public async Task<bool> SetPhinsZeroVelocityUpdateAsync(PhinsZuptMode config, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // On success GetZuptMode() answers the returned mode straight away, with no need
                // for a separate Get.
                ZeroVelocityUpdateSentence = await PhinsZeroVelocityUpdateSentence.SetAsync(requester, config, timeOut);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("ZUPT config Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion PhinseZeroVelocityUpdate

        #region InitialPosition

        /// <summary>
        /// Feeds StartingPosition() and StartingDepth(), which fall back to Geographic2D.Default
        /// and Length.Empty while this is null.
        /// </summary>
        public InitialPositionSentence InitialPositionSentence { get; private set; }

        public async Task<bool> GetInitialPositionAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                InitialPositionSentence = await InitialPositionSentence.GetAsync(requester, timeOut);
                // The success trace follows the assignment, so it is written only once the new
                // sentence has been stored.
                System.Diagnostics.Trace.WriteLine("Retrieved INS Initial Position");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("INS Initial Position Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the initial position of the ins
        /// </summary>
        public async Task<bool> SetInitialPositionAsync(Geographic2D position, Length altitude, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Position and altitude go in one request. Changing one of them means resending
                // both, and the returned sentence replaces both cached values together.
                InitialPositionSentence = await InitialPositionSentence.SetAsync(requester, position, altitude, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Initial Position");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("INS Initial Position Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        #endregion InitialPosition

        #region UtcInterface

        /// <summary>
        /// Read by UtcPort(), which reports Port.None while this is null.
        /// </summary>
        public UtcInterfaceSentence UtcInterfaceSentence { get; private set; }

        public async Task<bool> GetUtcInterfaceAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                UtcInterfaceSentence = await UtcInterfaceSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS UtcInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("UtcInterface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the UtcInterface of the ins
        /// </summary>
        public async Task<bool> SetUtcInterfaceAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Routes the UTC input to the given port only. That port's protocol and baud rate
                // live in a separate InputPortConfigurationSentence, which this call does not
                // touch.
                UtcInterfaceSentence = await UtcInterfaceSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS UtcInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("UtcInterface Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion UtcInterface

        #region AxisOrientation

        /// <summary>
        /// Read by AxisOrientation(), which returns 0 while nothing has been fetched.
        /// </summary>
        public AxisOrientationSentence AxisOrientationSentence { get; private set; }

        public async Task<bool> GetAxisOrientationAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                AxisOrientationSentence = await AxisOrientationSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Axis orientation");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Axis orientation Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Axis orientation of the ins
        /// </summary>
        public async Task<bool> SetAxisOrientationAsync(int orientation, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The orientation is passed through as a bare integer index; no range check is
                // made in this class.
                AxisOrientationSentence = await AxisOrientationSentence.SetAsync(requester, orientation, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Axis orientation");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Axis orientation Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion AxisOrientation

        #region MainLeverArm

        /// <summary>
        /// Read by MainOffset(), which maps null to Engineering3D.Invalid.
        /// </summary>
        public MainLeverArmSentence MainLeverArmSentence { get; private set; }

        public async Task<bool> GetMainLeverArmAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                MainLeverArmSentence = await MainLeverArmSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS MainLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MainLeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the MainLeverArm of the ins
        /// </summary>
        public async Task<bool> SetMainLeverArmAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The offsets travel as one Engineering3D. The cache is then replaced by the
                // returned sentence, whose Offset is what MainOffset() reports afterwards.
                MainLeverArmSentence = await MainLeverArmSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS MainLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MainLeverArm Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion MainLeverArm

        #region SecondaryLeverArmA

        /// <summary>
        /// Read by SecondaryAOffset(). The A, B and C lever-arm sections are the same apart from
        /// the sentence type.
        /// </summary>
        public SecondaryLeverArmASentence SecondaryLeverArmASentence { get; private set; }

        public async Task<bool> GetSecondaryLeverArmAAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                SecondaryLeverArmASentence = await SecondaryLeverArmASentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS SecondaryLeverArmA");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SecondaryLeverArmA Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the SecondaryLeverArmA of the ins
        /// </summary>
        public async Task<bool> SetSecondaryLeverArmAAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // As with the main lever arm, the whole three-axis offset is sent at once and the
                // returned sentence replaces the cache.
                SecondaryLeverArmASentence = await SecondaryLeverArmASentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS SecondaryLeverArmA");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SecondaryLeverArmA Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        #endregion SecondaryLeverArmA

        #region SecondaryLeverArmB

        /// <summary>
        /// Read by SecondaryBOffset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public SecondaryLeverArmBSentence SecondaryLeverArmBSentence { get; private set; }

        public async Task<bool> GetSecondaryLeverArmBAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                SecondaryLeverArmBSentence = await SecondaryLeverArmBSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS SecondaryLeverArmB");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SecondaryLeverArmB Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the SecondaryLeverArmB of the ins
        /// </summary>
        public async Task<bool> SetSecondaryLeverArmBAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                SecondaryLeverArmBSentence = await SecondaryLeverArmBSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS SecondaryLeverArmB");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SecondaryLeverArmB Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        #endregion SecondaryLeverArmB

        #region SecondaryLeverArmC

        /// <summary>
        /// Read by SecondaryCOffset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public SecondaryLeverArmCSentence SecondaryLeverArmCSentence { get; private set; }

        public async Task<bool> GetSecondaryLeverArmCAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                SecondaryLeverArmCSentence = await SecondaryLeverArmCSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS SecondaryLeverArmC");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SecondaryLeverArmC Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the SecondaryLeverArmC of the ins
        /// </summary>
        public async Task<bool> SetSecondaryLeverArmCAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                SecondaryLeverArmCSentence = await SecondaryLeverArmCSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS SecondaryLeverArmC");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SecondaryLeverArmC Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        #endregion SecondaryLeverArmC

        #region CenterOfGravity

        /// <summary>
        /// Read by CenterOfGravity(), which returns Engineering3D.Invalid until a Get, a Set or a
        /// sweep stores a sentence.
        /// </summary>
        public CenterOfGravityPositionSentence CenterOfGravityPositionSentence { get; private set; }

        public async Task<bool> GetCenterOfGravityPositionAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                CenterOfGravityPositionSentence = await CenterOfGravityPositionSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS CenterOfGravity");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("CenterOfGravity Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the CenterOfGravity of the ins
        /// </summary>
        public async Task<bool> SetCenterOfGravityPositionAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                CenterOfGravityPositionSentence = await CenterOfGravityPositionSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS CenterOfGravity");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("CenterOfGravity Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        #endregion CenterOfGravity

        #region MainMountingAngle

        /// <summary>
        /// Read by MainMountingAngles(), which substitutes a rotation of three Angle.Invalid values
        /// while this is null.
        /// </summary>
        public MainMountingAngleSentence MainMountingAngleSentence { get; private set; }

        public async Task<bool> GetMainMountingAngleAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                MainMountingAngleSentence = await MainMountingAngleSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS MainMountingAngle");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MainMountingAngle Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the MainMountingAngle of the ins
        /// </summary>
        public async Task<bool> SetMainMountingAngleAsync(Rotation3D rotation, FirmwareVersion firmwareVersion, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The sentence type takes timeOut before the firmware version, the reverse of this
                // method's own parameter order. Parsing this sentence in ConfigSentenceFactory
                // also needs a firmware version, taken from the IxBlueInsConfig passed there.
                MainMountingAngleSentence = await MainMountingAngleSentence.SetAsync(requester, rotation, timeOut, firmwareVersion);
                System.Diagnostics.Trace.WriteLine("Set INS MainMountingAngle");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("MainMountingAngle Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        #endregion MainMountingAngle

        #region AltitudeCalculationMode

        /// <summary>
        /// Typed as AltitudeCalculationModeSentence but filled from
        /// PhinsAltitudeCalculationModeSentence's GetAsync and SetAsync. GetDepthSource() reads its
        /// AltitudeMode and answers AltitudeMode.None while it is null.
        /// </summary>
        public AltitudeCalculationModeSentence AltitudeCalculationModeSentence { get; private set; }

        public async Task<bool> GetAltitudeCalculationModeAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The Phins-specific type makes the request, and the compiler accepts its result
                // into this base-typed property, so that result is assignable to
                // AltitudeCalculationModeSentence.
                AltitudeCalculationModeSentence = await PhinsAltitudeCalculationModeSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS AltitudeCalculationMode");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("AltitudeCalculationMode Request Failed: " + ex.Message);
                // The same rethrow-or-false rule as every other Get, written over two lines.
                if (stopOnError)
                    throw;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set the AltitudeCalculationMode of the ins
        /// </summary>
        public async Task<bool> SetAltitudeCalculationModeAsync(AltitudeMode config, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The requested AltitudeMode goes out through the Phins variant too, so Get and
                // Set both produce the same kind of cached sentence.
                AltitudeCalculationModeSentence = await PhinsAltitudeCalculationModeSentence.SetAsync(requester, config, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS AltitudeCalculationMode");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("AltitudeCalculationMode Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion AltitudeCalculationMode

        #region GpsFilter

        /// <summary>
        /// Read by ObservedPositionSource and PositionFilterState. Any filter value other than
        /// Filter.Off makes GPS count as an active position source.
        /// </summary>
        public GpsFilterSentence GpsFilterSentence { get; private set; }

        public async Task<bool> GetGpsFilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                GpsFilterSentence = await GpsFilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS GpsFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GpsFilter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the GpsFilter of the ins
        /// </summary>
        public async Task<bool> SetGpsFilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Once this completes, ObservedPositionSource, PositionFilterState and
                // GetPositionSource all see the new filter without a further Get, because they
                // read only this property.
                GpsFilterSentence = await GpsFilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS GpsFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GpsFilter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion GpsFilter

        #region GpsInterface

        /// <summary>
        /// Read by GpsPort(), which GpsProtocol() chains into the input-port cache.
        /// </summary>
        public GpsInterfaceSentence GpsInterfaceSentence { get; private set; }

        public async Task<bool> GetGpsInterfaceAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                GpsInterfaceSentence = await GpsInterfaceSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS GpsInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GpsInterface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the GpsInterface of the ins
        /// </summary>
        public async Task<bool> SetGpsInterfaceAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // This only selects which input port the GPS uses. GpsProtocol() keeps reporting
                // Protocol.NONE until that port's configuration has been fetched into
                // InputPortConfigurationSentences.
                GpsInterfaceSentence = await GpsInterfaceSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS GpsInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GpsInterface Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion GpsInterface

        #region GpsLeverArm

        /// <summary>
        /// Read by GpsOffset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public GpsLeverArmSentence GpsLeverArmSentence { get; private set; }

        public async Task<bool> GetGpsLeverArmAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                GpsLeverArmSentence = await GpsLeverArmSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS GpsLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GpsLeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the GpsLeverArm of the ins
        /// </summary>
        public async Task<bool> SetGpsLeverArmAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                GpsLeverArmSentence = await GpsLeverArmSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS GpsLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("GpsLeverArm Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion GpsLeverArm

        #region Gps2Filter

        /// <summary>
        /// Second GPS filter. ObservedPositionSource and PositionFilterState consider only the
        /// first GPS filter, so setting this one does not change the reported position source.
        /// </summary>
        public Gps2FilterSentence Gps2FilterSentence { get; private set; }

        public async Task<bool> GetGps2FilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Gps2FilterSentence = await Gps2FilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Gps2Filter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Gps2Filter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Gps2Filter of the ins
        /// </summary>
        public async Task<bool> SetGps2FilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Gps2FilterSentence = await Gps2FilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Gps2Filter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Gps2Filter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Gps2Filter

        #region Gps2Interface

        /// <summary>
        /// Read by Gps2Port() and, through it, by Gps2Protocol().
        /// </summary>
        public Gps2InterfaceSentence Gps2InterfaceSentence { get; private set; }

        public async Task<bool> GetGps2InterfaceAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Gps2InterfaceSentence = await Gps2InterfaceSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Gps2Interface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Gps2Interface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Gps2Interface of the ins
        /// </summary>
        public async Task<bool> SetGps2InterfaceAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Gps2InterfaceSentence = await Gps2InterfaceSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Gps2Interface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Gps2Interface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Gps2Interface

        #region Gps2LeverArm

        /// <summary>
        /// Read by Gps2Offset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public Gps2LeverArmSentence Gps2LeverArmSentence { get; private set; }

        public async Task<bool> GetGps2LeverArmAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Gps2LeverArmSentence = await Gps2LeverArmSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Gps2LeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Gps2LeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Gps2LeverArm of the ins
        /// </summary>
        public async Task<bool> SetGps2LeverArmAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Gps2LeverArmSentence = await Gps2LeverArmSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Gps2LeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Gps2LeverArm Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Gps2LeverArm

        #region DepthSensorFilter

        /// <summary>
        /// Read by IsDepthOn() and GetDepthFilterState(). The first needs exactly Filter.On; the
        /// second passes the stored value through and reports Off when nothing is cached.
        /// </summary>
        public DepthSensorFilterSentence DepthSensorFilterSentence { get; private set; }

        public async Task<bool> GetDepthSensorFilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DepthSensorFilterSentence = await DepthSensorFilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DepthSensorFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthSensorFilter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DepthSensorFilter of the ins
        /// </summary>
        public async Task<bool> SetDepthSensorFilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DepthSensorFilterSentence = await DepthSensorFilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS DepthSensorFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthSensorFilter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion DepthSensorFilter

        #region DepthSensorInterface

        /// <summary>
        /// Read by DepthPort() and, through it, by DepthProtocol().
        /// </summary>
        public DepthInterfaceSentence DepthInterfaceSentence { get; private set; }

        public async Task<bool> GetDepthSensorInterfaceAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DepthInterfaceSentence = await DepthInterfaceSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DepthSensorInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthSensorInterface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DepthSensorInterface of the ins
        /// </summary>
        public async Task<bool> SetDepthSensorInterfaceAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Only the port is sent. The depth sensor's protocol comes from that port's
                // InputPortConfigurationSentence, which is fetched or set separately.
                DepthInterfaceSentence = await DepthInterfaceSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DepthSensorInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthSensorInterface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion DepthSensorInterface

        #region DepthLeverArm

        /// <summary>
        /// Read by DepthOffset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public DepthLeverArmSentence DepthLeverArmSentence { get; private set; }

        public async Task<bool> GetDepthLeverArmAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DepthLeverArmSentence = await DepthLeverArmSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DepthLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthLeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DepthLeverArm of the ins
        /// </summary>
        public async Task<bool> SetDepthLeverArmAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DepthLeverArmSentence = await DepthLeverArmSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DepthLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthLeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion DepthLeverArm

        #region DepthSensorOffset

        /// <summary>
        /// Assigned only by its own Get and Set below; QueryAllStateAsync does not include it in
        /// the sweep.
        /// </summary>
        public DepthSensorOffsetSentence DepthSensorOffsetSentence { get; private set; }

        public async Task<bool> GetDepthSensorOffsetAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DepthSensorOffsetSentence = await DepthSensorOffsetSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DepthSensorOffset");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthSensorOffset Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DepthSensorOffset of the ins
        /// </summary>
        public async Task<bool> SetDepthSensorOffsetAsync(Length offset, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The offset is a single Length, unlike the three-axis lever arms elsewhere in
                // this class.
                DepthSensorOffsetSentence = await DepthSensorOffsetSentence.SetAsync(requester, offset, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DepthSensorOffset");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DepthSensorOffset Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// zero the DepthSensorOffset.
        /// </summary>
        public async Task ZeroDepthSensorAsync()
        {
            // Takes no timeout and has no try/catch, so any failure propagates to the caller. It
            // updates no cached sentence, so DepthSensorOffsetSentence keeps its old value until
            // it is fetched again.
            await ZeroDepthSensorSentence.SendCommandAsync(requester);
        }

        #endregion DepthSensorOffset

        #region BottomTrackFilter

        /// <summary>
        /// Read by ObservedDvlSource, GetDvlFilterState and IsDvlOn. Bottom track takes precedence
        /// over water track wherever both are active.
        /// </summary>
        public BottomTrackFilterSentence BottomTrackFilterSentence { get; private set; }

        public async Task<bool> GetBottomTrackFilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                BottomTrackFilterSentence = await BottomTrackFilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS BottomTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("BottomTrackFilter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the BottomTrackFilter of the ins
        /// </summary>
        public async Task<bool> SetBottomTrackFilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // After this set, GetDvlSource() and IsDvlOn() change at once, because both read
                // this cached filter.
                BottomTrackFilterSentence = await BottomTrackFilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS BottomTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("BottomTrackFilter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion BottomTrackFilter

        #region WaterTrackFilter

        /// <summary>
        /// Read by ObservedDvlSource and GetDvlFilterState. It decides the DVL source only when
        /// bottom track is Off or has not been fetched.
        /// </summary>
        public WaterTrackFilterSentence WaterTrackFilterSentence { get; private set; }

        public async Task<bool> GetWaterTrackFilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                WaterTrackFilterSentence = await WaterTrackFilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS WaterTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("WaterTrackFilter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the WaterTrackFilter of the ins
        /// </summary>
        public async Task<bool> SetWaterTrackFilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                WaterTrackFilterSentence = await WaterTrackFilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS WaterTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("WaterTrackFilter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion WaterTrackFilter

        #region DvlInterface

        /// <summary>
        /// Read by DvlPort() and, through it, by DvlProtocol().
        /// </summary>
        public DvlInterfaceSentence DvlInterfaceSentence { get; private set; }

        public async Task<bool> GetDvlInterfaceAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DvlInterfaceSentence = await DvlInterfaceSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DvlInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DvlInterface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DvlInterface of the ins
        /// </summary>
        public async Task<bool> SetDvlInterfaceAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DvlInterfaceSentence = await DvlInterfaceSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS DvlInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DvlInterface Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion DvlInterface

        #region DvlLeverArm

        /// <summary>
        /// Read by DvlOffset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public DvlLeverArmSentence DvlLeverArmSentence { get; private set; }

        public async Task<bool> GetDvlLeverArmAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DvlLeverArmSentence = await DvlLeverArmSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DvlLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DvlLeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DvlLeverArm of the ins
        /// </summary>
        public async Task<bool> SetDvlLeverArmAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DvlLeverArmSentence = await DvlLeverArmSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS DvlLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DvlLeverArm Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion DvlLeverArm

        #region DvlMountingAngle

        /// <summary>
        /// Supplies both DvlMountingAngles() and DvlScaleFactor(). While it is null, those return
        /// three Angle.Invalid values and 0.
        /// </summary>
        public DvlMountingAngleSentence DvlMountingAngleSentence { get; private set; }

        public async Task<bool> GetDvlMountingAngleAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DvlMountingAngleSentence = await DvlMountingAngleSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DvlMountinAngle");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DvlMountingAngle Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DvlMountinAngle of the ins
        /// </summary>
        public async Task<bool> SetDvlMountingAngleAsync(Rotation3D angles, double scale, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Angles and scale factor travel in one request, so changing either one means
                // resending both.
                DvlMountingAngleSentence = await DvlMountingAngleSentence.SetAsync(requester, angles, scale, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS DvlMountinAngle");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DvlMountinAngle Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion DvlMountingAngle

        #region DvlSoundVelocityCompensation

        /// <summary>
        /// Filled only by its own Get and Set; none of the query helpers below reads it.
        /// </summary>
        public DvlSoundVelocityCompensationSentence DvlSoundVelocityCompensationSentence { get; private set; }

        public async Task<bool> GetDvlSoundVelocityCompensationAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                DvlSoundVelocityCompensationSentence = await DvlSoundVelocityCompensationSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS DvlSoundVelocityCompensation");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DvlSoundVelocityCompensation Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the DvlSoundVelocityCompensation of the ins
        /// </summary>
        public async Task<bool> SetDvlSoundVelocityCompensationAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // This setting is chosen by a Port value alone, and the returned sentence replaces
                // the cache as in the other Sets.
                DvlSoundVelocityCompensationSentence = await DvlSoundVelocityCompensationSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS DVL SVP Port");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Failed to set INS DVL SVP Port Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion DvlSoundVelocityCompensation

        #region Dvl2BottomTrackFilter

        /// <summary>
        /// Second-DVL counterpart of BottomTrackFilterSentence, read by ObservedDvl2Source,
        /// GetDvl2FilterState and IsDvl2On.
        /// </summary>
        public Dvl2BottomTrackFilterSentence Dvl2BottomTrackFilterSentence { get; private set; }

        public async Task<bool> GetDvl2BottomTrackFilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2BottomTrackFilterSentence = await Dvl2BottomTrackFilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Dvl2BottomTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2BottomTrackFilter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Dvl2BottomTrackFilter of the ins
        /// </summary>
        public async Task<bool> SetDvl2BottomTrackFilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2BottomTrackFilterSentence = await Dvl2BottomTrackFilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Dvl2BottomTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2BottomTrackFilter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Dvl2BottomTrackFilter

        #region Dvl2WaterTrackFilter

        /// <summary>
        /// Read by ObservedDvl2Source and GetDvl2FilterState. It only matters when the second DVL's
        /// bottom track is Off or unknown.
        /// </summary>
        public Dvl2WaterTrackFilterSentence Dvl2WaterTrackFilterSentence { get; private set; }

        public async Task<bool> GetDvl2WaterTrackFilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2WaterTrackFilterSentence = await Dvl2WaterTrackFilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Dvl2WaterTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2WaterTrackFilter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Dvl2WaterTrackFilter of the ins
        /// </summary>
        public async Task<bool> SetDvl2WaterTrackFilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2WaterTrackFilterSentence = await Dvl2WaterTrackFilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Dvl2WaterTrackFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2WaterTrackFilter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Dvl2WaterTrackFilter

        #region Dvl2Interface

        /// <summary>
        /// Read by Dvl2Port() and, through it, by Dvl2Protocol().
        /// </summary>
        public Dvl2InterfaceSentence Dvl2InterfaceSentence { get; private set; }

        public async Task<bool> GetDvl2InterfaceAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2InterfaceSentence = await Dvl2InterfaceSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Dvl2Interface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2Interface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Dvl2Interface of the ins
        /// </summary>
        public async Task<bool> SetDvl2InterfaceAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2InterfaceSentence = await Dvl2InterfaceSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Dvl2Interface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2Interface Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Dvl2Interface

        #region Dvl2LeverArm

        /// <summary>
        /// Read by Dvl2Offset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public Dvl2LeverArmSentence Dvl2LeverArmSentence { get; private set; }

        public async Task<bool> GetDvl2LeverArmAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2LeverArmSentence = await Dvl2LeverArmSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Dvl2LeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2LeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Dvl2LeverArm of the ins
        /// </summary>
        public async Task<bool> SetDvl2LeverArmAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2LeverArmSentence = await Dvl2LeverArmSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Dvl2LeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2LeverArm Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Dvl2LeverArm

        #region Dvl2MountingAngle

        /// <summary>
        /// Supplies Dvl2MountingAngles() and Dvl2ScaleFactor(), which fall back to three
        /// Angle.Invalid values and 0.
        /// </summary>
        public Dvl2MountingAngleSentence Dvl2MountingAngleSentence { get; private set; }

        public async Task<bool> GetDvl2MountingAngleAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2MountingAngleSentence = await Dvl2MountingAngleSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Dvl2MountinAngle");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2MountingAngle Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Dvl2MountinAngle of the ins
        /// </summary>
        public async Task<bool> SetDvl2MountingAngleAsync(Rotation3D angles, double scale, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2MountingAngleSentence = await Dvl2MountingAngleSentence.SetAsync(requester, angles, scale, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS Dvl2MountinAngle");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2MountinAngle Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Dvl2MountingAngle

        #region Dvl2SoundVelocityCompensation

        /// <summary>
        /// Second-DVL counterpart of DvlSoundVelocityCompensationSentence, likewise set by a Port
        /// value and not read by any query helper.
        /// </summary>
        public Dvl2SoundVelocityCompensationSentence Dvl2SoundVelocityCompensationSentence { get; private set; }

        public async Task<bool> GetDvl2SoundVelocityCompensationAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2SoundVelocityCompensationSentence = await Dvl2SoundVelocityCompensationSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS Dvl2SoundVelocityCompensation");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Dvl2SoundVelocityCompensation Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the Dvl2SoundVelocityCompensation of the ins
        /// </summary>
        public async Task<bool> SetDvl2SoundVelocityCompensationAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                Dvl2SoundVelocityCompensationSentence = await Dvl2SoundVelocityCompensationSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS DVL SVP Port");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Failed to set INS DVL SVP Port Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion Dvl2SoundVelocityCompensation

        #region UsblLeverArm

        /// <summary>
        /// One lever-arm sentence per beacon, keyed by the beacon named in each reply. Read by
        /// UsblOffset(beacon), which returns Engineering3D.Invalid for a beacon with no entry.
        /// </summary>
        public Dictionary<UsblBeacon, UsblLeverArmSentence> UsblLeverArmSentences { get; private set; }

        /// <summary>
        /// Fetches one beacon's lever arm and merges it into the dictionary. A null result returns
        /// false straight away, with no trace and no exception even when stopOnError is true. Only
        /// thrown failures are traced or rethrown.
        /// </summary>
        public async Task<bool> GetUsblLeverArmAsync(UsblBeacon beacon, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {

            try
            {
                UsblLeverArmSentence usblLeverArmSentence = await UsblLeverArmSentence.GetAsync(requester, beacon, timeOut);
                if (usblLeverArmSentence == null)
                    return false;

                // The entry is keyed by the beacon carried in the reply, not by the beacon
                // argument. A reply naming another beacon is stored under that other beacon, and
                // the trace still names the requested one.
                if (UsblLeverArmSentences.Keys.Contains(usblLeverArmSentence.UsblBeacon))
                {
                    // An equal sentence leaves the existing instance in place; only a differing
                    // reply replaces it. What counts as equal is decided by the sentence type's
                    // Equals.
                    if (!usblLeverArmSentence.Equals(UsblLeverArmSentences[usblLeverArmSentence.UsblBeacon]))
                    {
                        UsblLeverArmSentences[usblLeverArmSentence.UsblBeacon] = usblLeverArmSentence;
                    }
                }
                else
                {
                    // This is the first reply for the beacon, so it is added as a new key. The
                    // Contains check above keeps Add from throwing on a duplicate key.
                    UsblLeverArmSentences.Add(usblLeverArmSentence.UsblBeacon, usblLeverArmSentence);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("Retrieved UsblLeverArm for beacon {0}", beacon));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UsblLeverArm for beacon {0} Request Failed: ", beacon) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the UsblLeverArm of the ins
        /// </summary>
        public async Task<bool> SetUsblLeverArmAsync(UsblBeacon beacon, Engineering3D offset, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The same null handling and merge as the Get: whatever sentence SetAsync returns
                // is stored under the beacon it carries.
                UsblLeverArmSentence usblLeverArmSentence = await UsblLeverArmSentence.SetAsync(requester, beacon, offset, timeOut);
                if (usblLeverArmSentence == null)
                    return false;

                if (UsblLeverArmSentences.Keys.Contains(usblLeverArmSentence.UsblBeacon))
                {
                    if (!usblLeverArmSentence.Equals(UsblLeverArmSentences[usblLeverArmSentence.UsblBeacon]))
                    {
                        UsblLeverArmSentences[usblLeverArmSentence.UsblBeacon] = usblLeverArmSentence;
                    }
                }
                else
                {
                    UsblLeverArmSentences.Add(usblLeverArmSentence.UsblBeacon, usblLeverArmSentence);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("UsblLeverArm for beacon {0} Set", beacon));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UsblLeverArm for beacon {0} Set Failed: ", beacon) + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches one beacon's filter state into UsblFilterSentences with the same null handling
        /// and merge as GetUsblLeverArmAsync. ObservedPositionSource and NumberOfUsblBeacons read
        /// this dictionary.
        /// </summary>
        public async Task<bool> GetUsblFilterAsync(UsblBeacon beacon, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                UsblFilterSentence usblFilterSentence = await UsblFilterSentence.GetAsync(requester, beacon, timeOut);
                if (usblFilterSentence == null)
                    return false;

                if (UsblFilterSentences.Keys.Contains(usblFilterSentence.UsblBeacon))
                {
                    if (!usblFilterSentence.Equals(UsblFilterSentences[usblFilterSentence.UsblBeacon]))
                    {
                        UsblFilterSentences[usblFilterSentence.UsblBeacon] = usblFilterSentence;
                    }
                }
                else
                {
                    UsblFilterSentences.Add(usblFilterSentence.UsblBeacon, usblFilterSentence);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("UsblFilter for beacon {0} Retrieved", beacon));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UsblFilterArm for beacon {0} Request Failed: ", beacon) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the UsblFilter of the ins
        /// </summary>
        public async Task<bool> SetUsblFilterAsync(UsblBeacon beacon, Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // After a successful set, ObservedPositionSource and PositionFilterState see this
                // beacon's new filter immediately, because they read the dictionary rather than
                // query the device.
                UsblFilterSentence usblFilterSentence = await UsblFilterSentence.SetAsync(requester, beacon, filter, timeOut);
                if (usblFilterSentence == null)
                    return false;

                if (UsblFilterSentences.Keys.Contains(usblFilterSentence.UsblBeacon))
                {
                    if (!usblFilterSentence.Equals(UsblFilterSentences[usblFilterSentence.UsblBeacon]))
                    {
                        UsblFilterSentences[usblFilterSentence.UsblBeacon] = usblFilterSentence;
                    }
                }
                else
                {
                    UsblFilterSentences.Add(usblFilterSentence.UsblBeacon, usblFilterSentence);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("UsblFilter for beacon {0} Set", beacon));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UsblFilter for beacon {0} Set Failed: ", beacon) + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills UsblInterfaceSentences, which is the source for UsblPort and UsblCode and the
        /// interface half of the count in NumberOfUsblBeacons.
        /// </summary>
        public async Task<bool> GetUsblInterfaceAsync(UsblBeacon beacon, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                UsblInterfaceSentence usblInterfaceSentence = await UsblInterfaceSentence.GetAsync(requester, beacon, timeOut);
                if (usblInterfaceSentence == null)
                    return false;

                if (UsblInterfaceSentences.Keys.Contains(usblInterfaceSentence.UsblBeacon))
                {
                    if (!usblInterfaceSentence.Equals(UsblInterfaceSentences[usblInterfaceSentence.UsblBeacon]))
                    {
                        UsblInterfaceSentences[usblInterfaceSentence.UsblBeacon] = usblInterfaceSentence;
                    }
                }
                else
                {
                    UsblInterfaceSentences.Add(usblInterfaceSentence.UsblBeacon, usblInterfaceSentence);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("Retrieved UsblInterface for beacon {0}", beacon));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UsblInterface for beacon {0} Request Failed: ", beacon) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the UsblInterface of the ins
        /// </summary>
        public async Task<bool> SetUsblInterfaceAsync(UsblBeacon beacon, Port port, string code, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // The sentence type takes the code before the port, the reverse of this method's
                // parameter order.
                UsblInterfaceSentence usblInterfaceSentence = await UsblInterfaceSentence.SetAsync(requester, beacon, code, port, timeOut);

                if (usblInterfaceSentence == null)
                    return false;

                if (UsblInterfaceSentences.Keys.Contains(usblInterfaceSentence.UsblBeacon))
                {
                    if (!usblInterfaceSentence.Equals(UsblInterfaceSentences[usblInterfaceSentence.UsblBeacon]))
                    {
                        UsblInterfaceSentences[usblInterfaceSentence.UsblBeacon] = usblInterfaceSentence;
                    }
                }
                else
                {
                    UsblInterfaceSentences.Add(usblInterfaceSentence.UsblBeacon, usblInterfaceSentence);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("UsblInterface for beacon {0} Set: ", beacon));

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("UsblInterface for beacon {0} Request Failed: ", beacon) + ex.Message);
                if (stopOnError) throw;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Created in the constructor along with the other keyed caches. See GetUsblFilterAsync for
        /// how entries are merged.
        /// </summary>
        public Dictionary<UsblBeacon, UsblFilterSentence> UsblFilterSentences { get; private set; }

        /// <summary>
        /// Each entry holds both the port and the code string that UsblPort and UsblCode return.
        /// </summary>
        public Dictionary<UsblBeacon, UsblInterfaceSentence> UsblInterfaceSentences { get; private set; }

        #endregion UsblLeverArm

        #region UsblBeaconWatchSentence

        /// <summary>
        /// Names the watched beacon. WatchedUsblBeacon() falls back to USBL1 while this is null,
        /// and PositionFilterState uses it to choose which beacon's filter to report when GPS is
        /// inactive.
        /// </summary>
        public UsblBeaconWatchSentence UsblBeaconWatchSentence { get; private set; }

        public async Task<bool> GetUsblBeaconWatchAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                UsblBeaconWatchSentence = await UsblBeaconWatchSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS UsblBeaconWatch");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("UsblBeaconWatch Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the UsblBeaconWatch of the ins
        /// </summary>
        public async Task<bool> SetUsblBeaconWatchAsync(UsblBeacon beacon, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Changes the watched beacon. PositionFilterState then reports that beacon's
                // filter whenever the GPS filter is Off or unknown.
                UsblBeaconWatchSentence = await UsblBeaconWatchSentence.SetAsync(requester, beacon, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS UsblBeaconWatch");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("UsblBeaconWatch Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion UsblBeaconWatchSentence

        #region UsblMaxBeaconsSentence

        /// <summary>
        /// Fetched but never set in this class. NumberOfUsblBeacons counts dictionary entries and
        /// does not read this sentence.
        /// </summary>
        public UsblMaxBeaconsSentence UsblMaxBeaconsSentence { get; private set; }

        public async Task<bool> GetUsblMaxBeaconsAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                UsblMaxBeaconsSentence = await UsblMaxBeaconsSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS UsblMaxBeacons");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("UsblMaxBeacons Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion UsblMaxBeaconsSentence

        #region LblFilter

        /// <summary>
        /// Filled only by its own Get and Set; no query helper in this class reads the LBL filter.
        /// </summary>
        public LblFilterSentence LblFilterSentence { get; private set; }

        public async Task<bool> GetLblFilterAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                LblFilterSentence = await LblFilterSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS LblFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("LblFilter Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the LblFilter of the ins
        /// </summary>
        public async Task<bool> SetLblFilterAsync(Filter filter, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                LblFilterSentence = await LblFilterSentence.SetAsync(requester, filter, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS LblFilter");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("LblFilter Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion LblFilter

        #region LblInterface

        /// <summary>
        /// Read by LblPort() and, through it, by LblProtocol().
        /// </summary>
        public LblInterfaceSentence LblInterfaceSentence { get; private set; }

        public async Task<bool> GetLblInterfaceAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                LblInterfaceSentence = await LblInterfaceSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS LblInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("LblInterface Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the LblInterface of the ins
        /// </summary>
        public async Task<bool> SetLblInterfaceAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                LblInterfaceSentence = await LblInterfaceSentence.SetAsync(requester, port, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS LblInterface");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("LblInterface Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion LblInterface

        #region LblLeverArm

        /// <summary>
        /// Read by LblOffset(), which returns Engineering3D.Invalid while this is null.
        /// </summary>
        public LblLeverArmSentence LblLeverArmSentence { get; private set; }

        public async Task<bool> GetLblLeverArmAsync(double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                LblLeverArmSentence = await LblLeverArmSentence.GetAsync(requester, timeOut);
                System.Diagnostics.Trace.WriteLine("Retrieved INS LblLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("LblLeverArm Request Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the LblLeverArm of the ins
        /// </summary>
        public async Task<bool> SetLblLeverArmAsync(Engineering3D offsets, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                LblLeverArmSentence = await LblLeverArmSentence.SetAsync(requester, offsets, timeOut);
                System.Diagnostics.Trace.WriteLine("Set INS LblLeverArm");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("LblLeverArm Set Failed: " + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }
        #endregion LblLeverArm

        #region InputPortConfigurationSentence

        /// <summary>
        /// Per-port protocol and baud rate, keyed by the port in each reply. This is the lookup
        /// behind every *Protocol() helper and behind BaudRate(port) and Protocol(port).
        /// </summary>
        public Dictionary<Port, InputPortConfigurationSentence> InputPortConfigurationSentences { get; private set; }

        public async Task<bool> GetInputPortConfigurationAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                // Port.None returns false before any request, without a trace and regardless of
                // stopOnError.
                if (port == Port.None) return false;
                var left = await InputPortConfigurationSentence.GetAsync(requester, port, timeOut);
                // A null result is thrown as InsCommandFailedException inside the try, so it lands
                // in the catch below. Unlike the USBL Gets, a null result therefore reaches the
                // caller as an exception when stopOnError is true.
                if (left == null)
                    throw new InsCommandFailedException("Get Input Port Config Failed");

                if (InputPortConfigurationSentences.Keys.Contains(left.Port))
                {
                    if (!left.Equals(InputPortConfigurationSentences[left.Port]))
                    {
                        InputPortConfigurationSentences[left.Port] = left;
                    }
                }
                else
                {
                    InputPortConfigurationSentences.Add(left.Port, left);
                }
                // Logs the protocol and baud rate taken from the returned sentence.
                System.Diagnostics.Trace.WriteLine(string.Format("InputPortConfiguration for port {0} Request Received: {1}, {2}", port, left.Protocol, left.BaudRate));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InputPortConfiguration for port {0} Request Failed: ", port) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the InputPortConfiguration of the ins
        /// </summary>
        public async Task<bool> SetInputPortConfigurationAsync(Port port, BaudRate baud, Protocol protocol, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                if (port == Port.None) return false;
                // Baud rate and protocol are set together. Afterwards, every *Protocol() helper
                // whose device uses this port reports the new protocol.
                var left = await InputPortConfigurationSentence.SetAsync(requester, port, baud, protocol, timeOut);
                if (left == null)
                    throw new InsCommandFailedException("Set Input Port Config Failed");

                if (InputPortConfigurationSentences.Keys.Contains(left.Port))
                {
                    if (!left.Equals(InputPortConfigurationSentences[left.Port]))
                    {
                        InputPortConfigurationSentences[left.Port] = left;
                    }
                }
                else
                {
                    InputPortConfigurationSentences.Add(left.Port, left);
                }
                // The trace reports the requested protocol argument, not the protocol held in the
                // returned sentence.
                System.Diagnostics.Trace.WriteLine(string.Format("InputPortConfiguration for port {0} Set to {1}", port, protocol));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InputPortConfiguration for port {0} Set Failed: ", port) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion InputPortConfigurationSentence

        #region InputDeviceSelectionSentence

        /// <summary>
        /// Per-port device assignment, keyed by the port in each reply and read by DeviceType(port)
        /// and Device(port).
        /// </summary>
        public Dictionary<Port, InputDeviceSelectionSentence> InputDeviceSelectionSentences { get; private set; }

        public async Task<bool> GetInputDeviceSelectionAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                if (port == Port.None) return false;
                var left = await InputDeviceSelectionSentence.GetAsync(requester, port, timeOut);
                // As with the port configuration, a null reply becomes an exception inside the
                // try. It is then traced and rethrown or turned into false like any other failure.
                if (left == null) throw new InsCommandFailedException("Get Device Config Failed");


                if (InputDeviceSelectionSentences.Keys.Contains(left.Port))
                {
                    if (!left.Equals(InputDeviceSelectionSentences[left.Port]))
                    {
                        InputDeviceSelectionSentences[left.Port] = left;
                    }
                }
                else
                {
                    InputDeviceSelectionSentences.Add(left.Port, left);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("InputDeviceSelection for port {0} Request received:{1}", port, left.Device));

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InputDeviceSelection for port {0} Request Failed: ", port) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the InputDeviceSelection of the ins
        /// </summary>
        public async Task<bool> SetInputDeviceSelectionAsync(Port port, Device device, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                if (port == Port.None) return false;
                // Port.None is refused above before this request. A null result again goes through
                // the exception path, so stopOnError governs it.
                var left = await InputDeviceSelectionSentence.SetAsync(requester, port, device, timeOut);
                if (left == null)
                    throw new InsCommandFailedException("Set Ip Config Failed");

                if (InputDeviceSelectionSentences.Keys.Contains(left.Port))
                {
                    if (!left.Equals(InputDeviceSelectionSentences[left.Port]))
                    {
                        InputDeviceSelectionSentences[left.Port] = left;
                    }
                }
                else
                {
                    InputDeviceSelectionSentences.Add(left.Port, left);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("InputDeviceSelection for port {0} Set to {1}", port, device));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InputDeviceSelection for port {0} Set Failed: ", port) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion InputDeviceSelectionSentence

        #region InputIPConfigurationSentence

        /// <summary>
        /// Per-port IP settings (mode, address and port number), read by IpInputMode(port),
        /// IpAddress(port) and IpPort(port).
        /// </summary>
        public Dictionary<Port, InputIPConfigurationSentence> InputIPConfigurationSentences { get; private set; }

        public async Task<bool> GetInputIPConfigurationAsync(Port port, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                if (port == Port.None) return false;
                var left = await InputIPConfigurationSentence.GetAsync(requester, port, timeOut);
                // A null result is thrown and caught like in the other port Gets, so with
                // stopOnError true it ends a QueryAllStateAsync sweep.
                if (left == null)
                    throw new InsCommandFailedException("Get Ip Config Failed");

                if (InputIPConfigurationSentences.Keys.Contains(left.Port))
                {
                    if (!left.Equals(InputIPConfigurationSentences[left.Port]))
                    {
                        InputIPConfigurationSentences[left.Port] = left;
                    }
                }
                else
                {
                    InputIPConfigurationSentences.Add(left.Port, left);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("InputIPConfiguration for port {0} Request received:{1},{2},{3} ", port, left.Mode, left.IPAddress, left.IpPort));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InputIPConfiguration for port {0} Request Failed: ", port) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set the InputIPConfiguration of the ins
        /// </summary>
        public async Task<bool> SetInputIPConfigurationAsync(Port port, IpInputMode mode, IPAddress address, int ipPort, double timeOut = defaultTimeoutMS, bool stopOnError = true)
        {
            try
            {
                if (port == Port.None) return false;
                var left = await InputIPConfigurationSentence.SetAsync(requester, port, mode, address, ipPort, timeOut);
                // Unlike the other port Gets and Sets, a null result here returns false directly.
                // It skips the trace and does not depend on stopOnError.
                if (left == null)
                    return false;

                if (InputIPConfigurationSentences.Keys.Contains(left.Port))
                {
                    if (!left.Equals(InputIPConfigurationSentences[left.Port]))
                    {
                        InputIPConfigurationSentences[left.Port] = left;
                    }
                }
                else
                {
                    InputIPConfigurationSentences.Add(left.Port, left);
                }
                System.Diagnostics.Trace.WriteLine(string.Format("InputIPConfiguration for port {0} Set to {1}", port, address));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("InputIPConfiguration for port {0} Set Failed: ", port) + ex.Message);
                if (stopOnError) throw;
                return false;
            }
            return true;
        }

        #endregion InputIPConfigurationSentence

        #region General

        /// <summary>
        /// Saves the current configuration of the ins to its eeprom
        /// </summary>
        public async Task SaveChangesAsync()
        {
            // Sends the save command and nothing else. It updates no cached sentence, takes no
            // timeout and has no try/catch, so failures propagate and callers choose when to save
            // after their Sets.
            await SaveToEeProm.SendCommandAsync(requester);
        }

        /// <summary>
        /// Queries the internal state of the ins and updates all the sentences if they fail they will be null and a subsequent request should be made
        /// </summary>
        public async Task QueryAllStateAsync(double timeOutPerRequest = defaultTimeoutMS, bool stopOnError = true)
        {
            // Runs strictly one request at a time. With stopOnError true, the first failing Get
            // throws and every later request is skipped, leaving those properties at their
            // previous values. With false, each failure is traced and the sweep moves on.
            await GetFirmwareAsync(timeOutPerRequest, stopOnError);
            // A fixed 100 ms pause follows every request. The 39 single requests before the loops
            // add 3.9 s of pauses on their own, before the per-beacon and per-port requests and
            // before the time each request takes.
            await Task.Delay(100);
            await GetStartConfigAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetPhinsZeroVelocityUpdateAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetInitialPositionAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetAxisOrientationAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetMainLeverArmAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetSecondaryLeverArmAAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetSecondaryLeverArmBAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetSecondaryLeverArmCAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetCenterOfGravityPositionAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetMainMountingAngleAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            // Fills AltitudeCalculationModeSentence through the Phins variant, as its Get always
            // does.
            await GetAltitudeCalculationModeAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetGpsFilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetGpsInterfaceAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetGpsLeverArmAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetGps2FilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetGps2InterfaceAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetGps2LeverArmAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDepthSensorFilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDepthSensorInterfaceAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDepthLeverArmAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetBottomTrackFilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetWaterTrackFilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvlInterfaceAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvlLeverArmAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvlMountingAngleAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvlSoundVelocityCompensationAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvl2BottomTrackFilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvl2WaterTrackFilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvl2InterfaceAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvl2LeverArmAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvl2MountingAngleAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetDvl2SoundVelocityCompensationAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetLblFilterAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetLblInterfaceAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetLblLeverArmAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetUtcInterfaceAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            await GetUsblBeaconWatchAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);
            // This is the last of the single requests. It only refreshes UsblMaxBeaconsSentence,
            // which the beacon loop below does not consult.
            await GetUsblMaxBeaconsAsync(timeOutPerRequest, stopOnError);
            await Task.Delay(100);

            // Every UsblBeacon enum value is queried, so each value adds three requests and 0.3 s
            // of pauses.
            foreach (UsblBeacon beacon in Enum.GetValues(typeof(UsblBeacon)))
            {
                // When a sentence type returns null for a beacon, these Gets return false without
                // throwing, even with stopOnError true. The loop then carries on and that beacon
                // simply gets no entry.
                await GetUsblFilterAsync(beacon, timeOutPerRequest, stopOnError);
                await Task.Delay(100);
                await GetUsblInterfaceAsync(beacon, timeOutPerRequest, stopOnError);
                await Task.Delay(100);
                await GetUsblLeverArmAsync(beacon, timeOutPerRequest, stopOnError);
                await Task.Delay(100);
            }
            // Every Port value except None is queried for device selection, port configuration and
            // IP configuration, three requests per port. The Get methods would return false for None anyway. Skipping
            // it keeps a spurious false or throw out of the sweep.
            foreach (Port port in Enum.GetValues(typeof(Port)))
            {
                if (port == Port.None) continue;
                {
                    // A null reply from any of these three Gets is turned into an exception. With
                    // stopOnError true it ends the sweep, unlike a null in the beacon loop above.
                    await GetInputDeviceSelectionAsync(port, timeOutPerRequest, stopOnError);
                    await Task.Delay(100);
                    await GetInputPortConfigurationAsync(port, timeOutPerRequest, stopOnError);
                    await Task.Delay(100);
                    await GetInputIPConfigurationAsync(port, timeOutPerRequest, stopOnError);
                    await Task.Delay(100);
                }
            }



        }

        /// <summary>
        /// Secondary A antenna position offset
        /// </summary>
        public Engineering3D SecondaryAOffset()
        {
            // Returns Engineering3D.Invalid until SecondaryLeverArmASentence has been stored by
            // its Get, its Set or a sweep.
            if (SecondaryLeverArmASentence == null)
                return Engineering3D.Invalid;

            return SecondaryLeverArmASentence.Offset;
        }

        /// <summary>
        /// Secondary B antenna position offset 
        /// </summary>
        public Engineering3D SecondaryBOffset()
        {
            // The same null-to-Invalid rule, for lever arm B.
            if (SecondaryLeverArmBSentence == null)
                return Engineering3D.Invalid;

            return SecondaryLeverArmBSentence.Offset;
        }

        /// <summary>
        /// Secondary C antenna position offset 
        /// </summary>
        public Engineering3D SecondaryCOffset()
        {
            // The same null-to-Invalid rule, for lever arm C.
            if (SecondaryLeverArmCSentence == null)
                return Engineering3D.Invalid;

            return SecondaryLeverArmCSentence.Offset;
        }

        /// <summary>
        /// center of gravity location
        /// </summary>
        public Engineering3D CenterOfGravity()
        {
            // Engineering3D.Invalid until a centre-of-gravity sentence has been cached.
            if (CenterOfGravityPositionSentence == null)
                return Engineering3D.Invalid;

            return CenterOfGravityPositionSentence.Offset;
        }

        /// <summary>
        /// INS position spatial offset
        /// </summary>
        public Engineering3D MainOffset()
        {
            // Engineering3D.Invalid until a main lever-arm sentence has been cached.
            if (MainLeverArmSentence == null)
                return Engineering3D.Invalid;

            return MainLeverArmSentence.Offset;
        }

        /// <summary>
        /// Ins orientation spatial offset
        /// </summary>
        public Rotation3D MainMountingAngles()
        {
            // When nothing is cached, a new Rotation3D of three Angle.Invalid values is built on
            // each call.
            if (MainMountingAngleSentence == null)
                return new Rotation3D(Angle.Invalid, Angle.Invalid, Angle.Invalid);

            return MainMountingAngleSentence.MountingAngles;
        }

        /// <summary>
        /// Returns the ins index
        /// </summary>
        public int AxisOrientation()
        {
            // 0 is returned both when nothing has been fetched and when the cached index is 0, so
            // a caller sees the same value in both cases.
            if (AxisOrientationSentence == null)
                return 0;

            return AxisOrientationSentence.Index;
        }

        /// <summary>
        /// Returns the source for the current Ins configuration
        /// </summary>
        public ObservedPositionSources ObservedPositionSource()
        {
            // Builds a flag set from the cached filters only, without a request. Example: GPS
            // filter On, USBL1 entry Off, USBL2 entry On and no USBL3 entry give GPS | USBL2. No
            // GPS sentence and an empty dictionary leave None.
            ObservedPositionSources sources = ObservedPositionSources.None;
            // Active means any value other than Filter.Off. A missing sentence adds nothing.
            if (GpsFilterSentence != null && GpsFilterSentence.Filter != Filter.Off)
            {
                sources |= ObservedPositionSources.GPS;
            }
            // Only USBL1, USBL2 and USBL3 are checked by name. Entries under any other UsblBeacon
            // key add no flag here.
            if (UsblFilterSentences.Keys.Contains(UsblBeacon.USBL1) && UsblFilterSentences[UsblBeacon.USBL1].Filter != Filter.Off)
            {
                sources |= ObservedPositionSources.USBL1;
            }
            if (UsblFilterSentences.Keys.Contains(UsblBeacon.USBL2) && UsblFilterSentences[UsblBeacon.USBL2].Filter != Filter.Off)
            {
                sources |= ObservedPositionSources.USBL2;
            }
            if (UsblFilterSentences.Keys.Contains(UsblBeacon.USBL3) && UsblFilterSentences[UsblBeacon.USBL3].Filter != Filter.Off)
            {
                sources |= ObservedPositionSources.USBL3;
            }

            // if any valid gps or usbl source return then we don't want no-source listed
            if (sources.HasFlag(ObservedPositionSources.GPS) || sources.HasFlag(ObservedPositionSources.USBL1)
                || sources.HasFlag(ObservedPositionSources.USBL2) || sources.HasFlag(ObservedPositionSources.USBL3))
            {
                sources &= ~ObservedPositionSources.None;
            }

            return sources;
        }

        /// <summary>
        /// Returns the filter state that is controlling the current position solution
        /// </summary>
        public Filter PositionFilterState()
        {
            // Chooses which cached filter governs the position: the GPS filter when GPS is active,
            // otherwise the watched beacon's filter, otherwise Off. Example: GPS Off, a watch
            // sentence naming USBL2 and a USBL2 filter of On give On; the same without a USBL2
            // entry gives Off.
            var observed = ObservedPositionSource();
            if (observed.HasFlag(ObservedPositionSources.GPS))
            {
                return GpsFilterSentence != null ? GpsFilterSentence.Filter : Filter.Off;
            }

            // With GPS inactive, the watched beacon decides, even if its own filter is Off while
            // another beacon's filter is On.
            if(UsblBeaconWatchSentence != null)
            {
                return UsblFilterSentences.ContainsKey(UsblBeaconWatchSentence.UsblBeacon) ? UsblFilterSentences[UsblBeaconWatchSentence.UsblBeacon].Filter : Filter.Off;
            }
            return Filter.Off;
        }

        /// <summary>
        /// Has two possible answers: GPS when the GPS filter is active, and USBL in every other
        /// case. That includes the case where no source is active at all or nothing has been
        /// fetched yet.
        /// </summary>
        public PositionSource GetPositionSource()
        {
            var observed = ObservedPositionSource();
            return observed.HasFlag(ObservedPositionSources.GPS) ? PositionSource.GPS : PositionSource.USBL;
        }

        public Engineering3D GpsOffset()
        {
            // Engineering3D.Invalid until the GPS lever arm has been cached.
            if (GpsLeverArmSentence == null)
                return Engineering3D.Invalid;

            return GpsLeverArmSentence.Offset;
        }

        /// <summary>
        /// Port for gps one
        /// </summary>
        public Port GpsPort()
        {
            // Port.None when the GPS interface is unknown. The port Gets and Sets never request
            // Port.None, so normally GpsProtocol finds no entry for it.
            if (GpsInterfaceSentence == null)
                return Port.None;

            return GpsInterfaceSentence.Port;
        }

        public Protocol GpsProtocol()
        {
            // A two-step lookup: the GPS interface gives the port, and the input-port cache gives
            // that port's protocol. If either step has nothing cached, the result is
            // Protocol.NONE.
            Port port = GpsPort();
            if (!InputPortConfigurationSentences.Keys.Contains(port))
                return DataSentences.Protocol.NONE;

            return InputPortConfigurationSentences[port].Protocol;
        }

        public Engineering3D Gps2Offset()
        {
            // Engineering3D.Invalid until the second GPS lever arm has been cached.
            if (Gps2LeverArmSentence == null)
                return Engineering3D.Invalid;

            return Gps2LeverArmSentence.Offset;
        }

        /// <summary>
        /// Port for gps two
        /// </summary>
        public Port Gps2Port()
        {
            // Port.None while the second GPS interface is unknown.
            if (Gps2InterfaceSentence == null)
                return Port.None;

            return Gps2InterfaceSentence.Port;
        }

        public Protocol Gps2Protocol()
        {
            // The same two-step lookup as GpsProtocol, starting from the second GPS interface.
            Port port = Gps2Port();
            if (!InputPortConfigurationSentences.Keys.Contains(port))
                return DataSentences.Protocol.NONE;

            return InputPortConfigurationSentences[port].Protocol;
        }

        public UsblBeacon WatchedUsblBeacon()
        {
            // USBL1 is the fallback, so before the watch sentence is fetched a caller cannot tell
            // watching USBL1 apart from unknown.
            if (UsblBeaconWatchSentence == null)
                return UsblBeacon.USBL1;

            return UsblBeaconWatchSentence.UsblBeacon;
        }

        public int NumberOfUsblBeacons()
        {
            // Reports a count only when the filter and interface dictionaries have the same size.
            // For example, 3 filters and 3 interfaces give 3, but 3 filters and 2 interfaces give
            // 0. Only sizes are compared, not which beacons are present, and the lever-arm
            // dictionary is not consulted.
            int numberFilters = UsblFilterSentences.Count;
            return UsblInterfaceSentences.Count == numberFilters ? numberFilters : 0;
        }

        public Engineering3D UsblOffset(UsblBeacon usblBeacon)
        {
            // Engineering3D.Invalid for a beacon with no lever-arm entry yet.
            if (!UsblLeverArmSentences.Keys.Contains(usblBeacon))
                return Engineering3D.Invalid;

            return UsblLeverArmSentences[usblBeacon].Offset;
        }

        public Port UsblPort(UsblBeacon usblBeacon)
        {
            // Port.None for a beacon with no interface entry yet.
            if (!UsblInterfaceSentences.Keys.Contains(usblBeacon))
                return Port.None;
            return UsblInterfaceSentences[usblBeacon].Port;
        }

        public string UsblCode(UsblBeacon usblBeacon)
        {
            // Returns string.Empty when the beacon has no interface entry.
            return UsblInterfaceSentences.Keys.Contains(usblBeacon) ? UsblInterfaceSentences[usblBeacon].Code : string.Empty;
        }

        public Protocol UsblProtocol(UsblBeacon usblBeacon)
        {
            // UsblPort gives Port.None for an unknown beacon, which normally has no input-port
            // entry, so the result falls back to Protocol.NONE.
            Port port = UsblPort(usblBeacon);
            if (!InputPortConfigurationSentences.Keys.Contains(port))
                return DataSentences.Protocol.NONE;

            return InputPortConfigurationSentences[port].Protocol;
        }

        #endregion General

        #region Depth

        public AltitudeMode GetDepthSource()
        {
            // Reads the cached altitude mode, giving AltitudeMode.None while it has not been
            // fetched.
            return AltitudeCalculationModeSentence != null ? AltitudeCalculationModeSentence.AltitudeMode : AltitudeMode.None;
        }

        /// <summary>
        /// Whether the depth sensor filter is set on
        /// </summary>
        public bool IsDepthOn()
        {
            // True only for exactly Filter.On. A missing sentence or any other filter value gives
            // false.
            return DepthSensorFilterSentence == null ? false : DepthSensorFilterSentence.Filter == Filter.On;
        }

        /// <summary>
        /// Port for the depth input
        /// </summary>
        public Port DepthPort()
        {
            // Port.None while the depth interface is unknown.
            if (DepthInterfaceSentence == null)
                return Port.None;

            return DepthInterfaceSentence.Port;
        }

        public Protocol DepthProtocol()
        {
            // The same port-then-protocol lookup as GpsProtocol, starting from the depth
            // interface.
            Port port = DepthPort();
            if (!InputPortConfigurationSentences.Keys.Contains(port))
                return DataSentences.Protocol.NONE;

            return InputPortConfigurationSentences[port].Protocol;
        }

        /// <summary>
        /// Lever arm offset of the depth sensor
        /// </summary>
        public Engineering3D DepthOffset()
        {
            // Engineering3D.Invalid until the depth lever arm has been cached.
            if (DepthLeverArmSentence == null)
                return Engineering3D.Invalid;

            return DepthLeverArmSentence.Offset;
        }

        /// <summary>
        /// Returns the filter state of the depth sensor
        /// </summary>
        public Filter GetDepthFilterState()
        {
            // Off doubles as the answer for not fetched, so a caller cannot tell an unknown depth
            // filter from one switched off.
            if (DepthSensorFilterSentence == null)
                return Filter.Off;

            return DepthSensorFilterSentence.Filter;
        }

        #endregion Depth

        #region DVL

        public ObservedDvlSources ObservedDvlSource()
        {
            // The first-DVL counterpart of ObservedPositionSource. Bottom is set when bottom track
            // is anything but Off, and WaterColumn likewise for water track; both flags can be set
            // at once.
            ObservedDvlSources sources = ObservedDvlSources.None;
            if (BottomTrackFilterSentence != null && BottomTrackFilterSentence.Filter != Filter.Off)
            {
                sources |= ObservedDvlSources.Bottom;
            }
            if (WaterTrackFilterSentence != null && WaterTrackFilterSentence.Filter != Filter.Off)
            {
                sources |= ObservedDvlSources.WaterColumn;
            }

            // if any valid dvl source return then we don't want no-source listed
            if (sources.HasFlag(ObservedDvlSources.Bottom) || sources.HasFlag(ObservedDvlSources.WaterColumn))
            {
                sources &= ~ObservedDvlSources.None;
            }

            return sources;
        }

        /// <summary>
        /// Returns the dvl source for the current Ins configuration
        /// </summary>
        public DvlSource GetDvlSource()
        {
            var observed = ObservedDvlSource();
            // Bottom track takes priority: both tracks active give Bottom, only water track gives
            // WaterColumn, and neither gives None.
            return observed.HasFlag(ObservedDvlSources.Bottom) ? DvlSource.Bottom : observed.HasFlag(ObservedDvlSources.WaterColumn) ? DvlSource.WaterColumn : DvlSource.None;
        }

        /// <summary>
        /// Returns the filter state of the active dvl source
        /// </summary>
        public Filter GetDvlFilterState()
        {
            // Returns the filter of whichever track GetDvlSource chose. With bottom track Off and
            // water track On, the water-track filter value comes back.
            DvlSource dvlSource = GetDvlSource();
            switch (dvlSource)
            {
                case DvlSource.None:
                    return Filter.Off;
                case DvlSource.Bottom:
                    return BottomTrackFilterSentence != null ? BottomTrackFilterSentence.Filter : Filter.Off;
                case DvlSource.WaterColumn:
                    return WaterTrackFilterSentence != null ? WaterTrackFilterSentence.Filter : Filter.Off;
                default:
                    // Reached only for a DvlSource value outside the three cases handled above.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Whether the dvl filter is set on
        /// </summary>
        public bool IsDvlOn()
        {
            // Looks at bottom track only and needs exactly Filter.On. A DVL running on water track
            // alone reports false here, while GetDvlSource reports WaterColumn.
            return BottomTrackFilterSentence != null && BottomTrackFilterSentence.Filter == Filter.On ? true : false;
        }

        /// <summary>
        /// Port for the dvl 
        /// </summary>
        public Port DvlPort()
        {
            // Port.None while the DVL interface is unknown.
            if (DvlInterfaceSentence == null)
                return Port.None;

            return DvlInterfaceSentence.Port;
        }

        public Protocol DvlProtocol()
        {
            Port port = DvlPort();
            // The same port-then-protocol lookup as the other *Protocol() helpers, written as one
            // expression.
            return InputPortConfigurationSentences.Keys.Contains(port) ? InputPortConfigurationSentences[port].Protocol : DataSentences.Protocol.NONE;
        }

        /// <summary>
        /// Lever arm offset of the dvl
        /// </summary>
        public Engineering3D DvlOffset()
        {
            // Engineering3D.Invalid until the DVL lever arm has been cached.
            return DvlLeverArmSentence != null ? DvlLeverArmSentence.Offset : Engineering3D.Invalid;
        }

        public Rotation3D DvlMountingAngles()
        {
            // Three Angle.Invalid values until the DVL mounting-angle sentence has been cached.
            return DvlMountingAngleSentence != null ? DvlMountingAngleSentence.MountingAngles : new Rotation3D(Angle.Invalid, Angle.Invalid, Angle.Invalid);
        }

        public double DvlScaleFactor()
        {
            // 0 while the mounting-angle sentence has not been fetched. That sentence also carries
            // the angles, so both come from the same request.
            return DvlMountingAngleSentence != null ? DvlMountingAngleSentence.ScaleFactor : 0;
        }

        public ObservedDvlSources ObservedDvl2Source()
        {
            // The second-DVL copy of ObservedDvlSource, reading the Dvl2 track filters.
            ObservedDvlSources sources = ObservedDvlSources.None;
            if (Dvl2BottomTrackFilterSentence != null && Dvl2BottomTrackFilterSentence.Filter != Filter.Off)
            {
                sources |= ObservedDvlSources.Bottom;
            }
            if (Dvl2WaterTrackFilterSentence != null && Dvl2WaterTrackFilterSentence.Filter != Filter.Off)
            {
                sources |= ObservedDvlSources.WaterColumn;
            }

            // if any valid dvl source return then we don't want no-source listed
            if (sources.HasFlag(ObservedDvlSources.Bottom) || sources.HasFlag(ObservedDvlSources.WaterColumn))
            {
                sources &= ~ObservedDvlSources.None;
            }

            return sources;
        }

        /// <summary>
        /// Returns the second dvl source for the current Ins configuration
        /// </summary>
        public DvlSource GetDvl2Source()
        {
            var observed = ObservedDvl2Source();
            // The same priority rule as GetDvlSource: Bottom, then WaterColumn, then None.
            return observed.HasFlag(ObservedDvlSources.Bottom) ? DvlSource.Bottom : observed.HasFlag(ObservedDvlSources.WaterColumn) ? DvlSource.WaterColumn : DvlSource.None;
        }

        /// <summary>
        /// Returns the filter state of the active second dvl source
        /// </summary>
        public Filter GetDvl2FilterState()
        {
            // Mirrors GetDvlFilterState for the second DVL's tracks.
            DvlSource dvlSource = GetDvl2Source();
            switch (dvlSource)
            {
                case DvlSource.None:
                    return Filter.Off;
                case DvlSource.Bottom:
                    return Dvl2BottomTrackFilterSentence != null ? Dvl2BottomTrackFilterSentence.Filter : Filter.Off;
                case DvlSource.WaterColumn:
                    return Dvl2WaterTrackFilterSentence != null ? Dvl2WaterTrackFilterSentence.Filter : Filter.Off;
                default:
                    // Reached only for a DvlSource value outside the three handled cases.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public bool IsDvl2On()
        {
            // Second-DVL bottom track only, under the same exact-On rule as IsDvlOn.
            return Dvl2BottomTrackFilterSentence != null && Dvl2BottomTrackFilterSentence.Filter == Filter.On ? true : false;
        }

        public Port Dvl2Port()
        {
            // Port.None while the second DVL interface is unknown.
            if (Dvl2InterfaceSentence == null)
                return Port.None;

            return Dvl2InterfaceSentence.Port;
        }

        public Protocol Dvl2Protocol()
        {
            Port port = Dvl2Port();
            // Tested the other way round from the neighbouring helpers, with the same outcome: the
            // port's protocol if it is cached, otherwise Protocol.NONE.
            if (InputPortConfigurationSentences.Keys.Contains(port))
                return InputPortConfigurationSentences[port].Protocol;

            return DataSentences.Protocol.NONE;
        }

        public Engineering3D Dvl2Offset()
        {
            // The second DVL lever arm, or Engineering3D.Invalid when none is cached.
            if (Dvl2LeverArmSentence != null)
                return Dvl2LeverArmSentence.Offset;

            return Engineering3D.Invalid;
        }

        public Rotation3D Dvl2MountingAngles()
        {
            // The second DVL mounting angles, or three Angle.Invalid values when none are cached.
            if (Dvl2MountingAngleSentence != null)
                return Dvl2MountingAngleSentence.MountingAngles;

            return new Rotation3D(Angle.Invalid, Angle.Invalid, Angle.Invalid);
        }

        public double Dvl2ScaleFactor()
        {
            // 0 while the second DVL mounting-angle sentence is missing.
            if(Dvl2MountingAngleSentence != null)
                return Dvl2MountingAngleSentence.ScaleFactor;

            return 0;
        }

        #endregion DVL

        #region LBL

        /// <summary>
        /// Lever arm offset of the lbl
        /// </summary>
        public Engineering3D LblOffset()
        {
            // Engineering3D.Invalid until the LBL lever arm has been cached.
            if (LblLeverArmSentence == null)
                return Engineering3D.Invalid;

            return LblLeverArmSentence.Offset;
        }

        /// <summary>
        /// Port for the lbl
        /// </summary>
        public Port LblPort()
        {
            // Port.None while the LBL interface is unknown.
            if (LblInterfaceSentence == null)
                return Port.None;

            return LblInterfaceSentence.Port;
        }

        public Protocol LblProtocol()
        {
            // The same port-then-protocol lookup as GpsProtocol, starting from the LBL interface.
            Port port = LblPort();
            if (!InputPortConfigurationSentences.Keys.Contains(port))
                return DataSentences.Protocol.NONE;

            return InputPortConfigurationSentences[port].Protocol;
        }

        /// <summary>
        /// Port device types
        /// </summary>
        public Device DeviceType(Port port)
        {
            // Gives the same answer as Device(port) below, reached through Keys.Contains and the
            // indexer instead of TryGetValue.
            if (InputDeviceSelectionSentences.Keys.Contains(port))
                return InputDeviceSelectionSentences[port].Device;

            // Qualified with DataSentences because the class's own Device(port) method is found
            // first when the simple name Device is looked up here.
            return DataSentences.Device.None;
        }

        #endregion LBL

        #region Starting State

        public StartConfig StartMode()
        {
            // ImmediateRun is reported while the start configuration is unknown, so this fallback
            // looks the same as a fetched ImmediateRun.
            if (StartConfigSentence != null)
                return StartConfigSentence.StartConfig;

            return StartConfig.ImmediateRun;
        }

        public Geographic2D StartingPosition()
        {
            // Geographic2D.Default stands in while no initial-position sentence is cached.
            if (InitialPositionSentence != null)
                return InitialPositionSentence.Position;

            return Geographic2D.Default;
        }

        public Length StartingDepth()
        {
            // Returns the cached Altitude, or Length.Empty while no initial-position sentence is
            // cached.
            if (InitialPositionSentence != null)
                return InitialPositionSentence.Altitude;

            return Length.Empty;
        }

        public Port UtcPort()
        {
            // Port.None while the UTC interface is unknown.
            if (UtcInterfaceSentence == null)
                return Port.None;

            return UtcInterfaceSentence.Port;
        }

        public Device Device(Port port)
        {
            // On a miss, TryGetValue leaves sentence at its default, and the null test turns that
            // into Device.None.
            InputDeviceSelectionSentences.TryGetValue(port, out InputDeviceSelectionSentence sentence);
            return sentence != null ? sentence.Device : DataSentences.Device.None;
        }

        public IpInputMode IpInputMode(Port port)
        {
            InputIPConfigurationSentences.TryGetValue(port, out InputIPConfigurationSentence sentence);
            // TCPServer is the fallback mode when the port has no IP entry.
            return sentence != null ? sentence.Mode : DataSentences.IpInputMode.TCPServer;
        }

        public IPAddress IpAddress(Port port)
        {
            InputIPConfigurationSentences.TryGetValue(port, out InputIPConfigurationSentence sentence);
            return sentence != null ? sentence.IPAddress : IPAddress.None;
        }

        public int IpPort(Port port)
        {
            InputIPConfigurationSentences.TryGetValue(port, out InputIPConfigurationSentence sentence);
            // 0 when the port has no IP entry.
            return sentence != null ? sentence.IpPort : 0;
        }

        public BaudRate BaudRate(Port port)
        {
            InputPortConfigurationSentences.TryGetValue(port, out InputPortConfigurationSentence sentence);
            // b9600 is the fallback baud rate for a port without a configuration entry.
            return sentence != null ? sentence.BaudRate : DataSentences.BaudRate.b9600;
        }

        public Protocol Protocol(Port port)
        {
            InputPortConfigurationSentences.TryGetValue(port, out InputPortConfigurationSentence sentence);
            // Falls back to IXSEA_AUV, whereas GpsProtocol, DvlProtocol and the other device
            // helpers fall back to Protocol.NONE for a port with no entry. Code that compares the
            // two results must not treat the fallbacks as equal.
            return sentence != null ? sentence.Protocol : DataSentences.Protocol.IXSEA_AUV;
        }

        #endregion Starting State

        #region Statics

        /// <summary>
        /// Builds a port-related sentence by matching split[1], not split[2] as
        /// ConfigSentenceFactory does. Device selection is tested before IP configuration, and the
        /// first ThisIsMe that matches wins. The data bytes are not used. Fewer than three fields,
        /// or no match, throws InvalidOperationException.
        /// </summary>
        public static ConfigSentence PortConfigSentenceFactory(TimeSpan systemTime, string[] split, byte[] data)
        {
            if ((split.Length > 2) && InputDeviceSelectionSentence.ThisIsMe(split[1]))
            {
                return new InputDeviceSelectionSentence(systemTime, split);
            }
            if ((split.Length > 2) && InputIPConfigurationSentence.ThisIsMe(split[1]))
            {
                return new InputIPConfigurationSentence(systemTime, split);
            }

            throw new InvalidOperationException("Provided data was not a port configuration sentence");
        }

        /// <summary>
        /// Maps an incoming configuration sentence to its concrete type by testing split[2] against
        /// each type's ThisIsMe in turn. The first match wins, so the order of the tests decides
        /// the result if two types accept the same token. The result is returned, not stored in any
        /// property of an instance.
        /// </summary>
        public static ConfigSentence ConfigSentenceFactory(TimeSpan systemTime, string[] split, byte[] data, IxBlueInsConfig config)
        {
            // Guards every split[2] read below, because a split of two or fewer fields would index
            // past its end.
            if (split.Length <= 2)
            {
                throw new InvalidOperationException("Provided data was not a configuration sentence");
            }

            // The first ten types are built without the raw bytes. From
            // CenterOfGravityPositionSentence onward, Data is attached through an object
            // initializer.
            if (TextConfigSentence.ThisIsMe(split[2]))
            {
                return new TextConfigSentence(systemTime, split);
            }

            if (AxisOrientationSentence.ThisIsMe(split[2]))
            {
                return new AxisOrientationSentence(systemTime, split);
            }

            if (StartConfigSentence.ThisIsMe(split[2]))
            {
                return new StartConfigSentence(systemTime, split);
            }

            if (InitialPositionSentence.ThisIsMe(split[2]))
            {
                return new InitialPositionSentence(systemTime, split);
            }

            if (SecondaryLeverArmASentence.ThisIsMe(split[2]))
            {
                return new SecondaryLeverArmASentence(systemTime, split);
            }

            if (SecondaryLeverArmBSentence.ThisIsMe(split[2]))
            {
                return new SecondaryLeverArmBSentence(systemTime, split);
            }

            if (SecondaryLeverArmCSentence.ThisIsMe(split[2]))
            {
                return new SecondaryLeverArmCSentence(systemTime, split);
            }
            if (MainLeverArmSentence.ThisIsMe(split[2]))
            {
                return new MainLeverArmSentence(systemTime, split);
            }

            if (MainMountingAngleSentence.ThisIsMe(split[2]))
            {
                // Only this branch reads config, to pass its firmware version into the sentence.
                // No other branch touches config.
                return new MainMountingAngleSentence(systemTime, split, config.FirmwareVersion);
            }

            if (AltitudeCalculationModeSentence.ThisIsMe(split[2]))
            {
                // The base type's ThisIsMe recognises the sentence, but the Phins variant is
                // constructed. That is the same type whose GetAsync fills
                // AltitudeCalculationModeSentence.
                return new PhinsAltitudeCalculationModeSentence(systemTime, split);
            }

            if (CenterOfGravityPositionSentence.ThisIsMe(split[2]))
            {
                return new CenterOfGravityPositionSentence(systemTime, split) { Data = data };
            }

            if (PhinsZeroVelocityUpdateSentence.ThisIsMe(split[2]))
            {
                return new PhinsZeroVelocityUpdateSentence(systemTime, split) { Data = data };
            }

            if (HeaveParameterSentence.ThisIsMe(split[2]))
            {
                // HeaveParameterSentence and the two coupling sentences have no cached property or
                // Get in this class, but the factory still recognises them.
                return new HeaveParameterSentence(systemTime, split) { Data = data };
            }

            if (BottomTrackFilterSentence.ThisIsMe(split[2]))
            {
                return new BottomTrackFilterSentence(systemTime, split) { Data = data };
            }
            if (WaterTrackFilterSentence.ThisIsMe(split[2]))
            {
                return new WaterTrackFilterSentence(systemTime, split) { Data = data };
            }
            if (DvlInterfaceSentence.ThisIsMe(split[2]))
            {
                return new DvlInterfaceSentence(systemTime, split) { Data = data };
            }
            if (DvlLeverArmSentence.ThisIsMe(split[2]))
            {
                return new DvlLeverArmSentence(systemTime, split) { Data = data };
            }
            if (DvlMountingAngleSentence.ThisIsMe(split[2]))
            {
                return new DvlMountingAngleSentence(systemTime, split) { Data = data };
            }
            if (DvlSoundVelocityCompensationSentence.ThisIsMe(split[2]))
            {
                return new DvlSoundVelocityCompensationSentence(systemTime, split) { Data = data };
            }
            if (DvlCouplingSentence.ThisIsMe(split[2]))
            {
                return new DvlCouplingSentence(systemTime, split) { Data = data };
            }
            // DVL 2 SENTENCES.
            if (Dvl2BottomTrackFilterSentence.ThisIsMe(split[2]))
            {
                return new Dvl2BottomTrackFilterSentence(systemTime, split) { Data = data };
            }
            if (Dvl2WaterTrackFilterSentence.ThisIsMe(split[2]))
            {
                return new Dvl2WaterTrackFilterSentence(systemTime, split) { Data = data };
            }
            if (Dvl2InterfaceSentence.ThisIsMe(split[2]))
            {
                return new Dvl2InterfaceSentence(systemTime, split) { Data = data };
            }
            if (Dvl2LeverArmSentence.ThisIsMe(split[2]))
            {
                return new Dvl2LeverArmSentence(systemTime, split) { Data = data };
            }
            if (Dvl2MountingAngleSentence.ThisIsMe(split[2]))
            {
                return new Dvl2MountingAngleSentence(systemTime, split) { Data = data };
            }
            if (Dvl2SoundVelocityCompensationSentence.ThisIsMe(split[2]))
            {
                return new Dvl2SoundVelocityCompensationSentence(systemTime, split) { Data = data };
            }
            if (Dvl2CouplingSentence.ThisIsMe(split[2]))
            {
                return new Dvl2CouplingSentence(systemTime, split) { Data = data };
            }
            if (GpsFilterSentence.ThisIsMe(split[2]))
            {
                return new GpsFilterSentence(systemTime, split) { Data = data };
            }
            if (GpsInterfaceSentence.ThisIsMe(split[2]))
            {
                return new GpsInterfaceSentence(systemTime, split) { Data = data };
            }
            if (GpsLeverArmSentence.ThisIsMe(split[2]))
            {
                return new GpsLeverArmSentence(systemTime, split) { Data = data };
            }
            if (Gps2FilterSentence.ThisIsMe(split[2]))
            {
                return new Gps2FilterSentence(systemTime, split) { Data = data };
            }
            if (Gps2InterfaceSentence.ThisIsMe(split[2]))
            {
                return new Gps2InterfaceSentence(systemTime, split) { Data = data };
            }
            if (Gps2LeverArmSentence.ThisIsMe(split[2]))
            {
                return new Gps2LeverArmSentence(systemTime, split) { Data = data };
            }
            // USBL sentences come back as single instances here. This factory does not merge them
            // into the per-beacon dictionaries; only the Get and Set methods above do that.
            if (UsblFilterSentence.ThisIsMe(split[2]))
            {
                return new UsblFilterSentence(systemTime, split) { Data = data };
            }
            if (UsblLeverArmSentence.ThisIsMe(split[2]))
            {
                return new UsblLeverArmSentence(systemTime, split) { Data = data };
            }
            if (UsblInterfaceSentence.ThisIsMe(split[2]))
            {
                return new UsblInterfaceSentence(systemTime, split) { Data = data };
            }
            if (UsblBeaconWatchSentence.ThisIsMe(split[2]))
            {
                return new UsblBeaconWatchSentence(systemTime, split) { Data = data };
            }
            if (UsblMaxBeaconsSentence.ThisIsMe(split[2]))
            {
                return new UsblMaxBeaconsSentence(systemTime, split) { Data = data };
            }
            if (DepthSensorFilterSentence.ThisIsMe(split[2]))
            {
                return new DepthSensorFilterSentence(systemTime, split) { Data = data };
            }
            if (DepthInterfaceSentence.ThisIsMe(split[2]))
            {
                return new DepthInterfaceSentence(systemTime, split) { Data = data };
            }
            if (DepthLeverArmSentence.ThisIsMe(split[2]))
            {
                return new DepthLeverArmSentence(systemTime, split) { Data = data };
            }
            if (DepthSensorOffsetSentence.ThisIsMe(split[2]))
            {
                return new DepthSensorOffsetSentence(systemTime, split) { Data = data };
            }
            if (LblFilterSentence.ThisIsMe(split[2]))
            {
                return new LblFilterSentence(systemTime, split) { Data = data };
            }
            if (LblInterfaceSentence.ThisIsMe(split[2]))
            {
                return new LblInterfaceSentence(systemTime, split) { Data = data };
            }
            if (LblLeverArmSentence.ThisIsMe(split[2]))
            {
                return new LblLeverArmSentence(systemTime, split) { Data = data };
            }
            // InputPortConfigurationSentence is matched on split[2] here, while the other two port
            // sentences are matched on split[1] by PortConfigSentenceFactory.
            if (InputPortConfigurationSentence.ThisIsMe(split[2]))
            {
                return new InputPortConfigurationSentence(systemTime, split) { Data = data };
            }
            if (UtcInterfaceSentence.ThisIsMe(split[2]))
            {
                return new UtcInterfaceSentence(systemTime, split) { Data = data };
            }

            // A save-to-EEPROM sentence yields null rather than a sentence object, so callers of
            // this factory must check for null before using the result.
            if (SaveToEeProm.ThisIsMe(split[2]))
            {
                return null;
            }
            // Reached when no type claims split[2].
            throw new InvalidOperationException("Provided data was not a configuration sentence");
        }

        #endregion Statics
    }
}
