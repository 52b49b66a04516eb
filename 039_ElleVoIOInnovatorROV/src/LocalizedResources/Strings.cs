using System.Resources;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;

namespace ElleVo.IO.InnovatorROV.LocalizedResources
{
/// <summary>
/// Provides access to string resources.
/// This class was generated from Strings.rengen.
/// </summary>
[DebuggerNonUserCode()]
public class Strings
{
	/// <summary>
	/// Overrides ResourceManager.GetString() to call GetText() in case the resource is defined in Strings.ElleVoIO_InnovatorROV.Strings.rengen.
	/// If a stringId is not defined in Strings.ElleVoIO_InnovatorROV.Strings.rengen, the resource in Resources.resw is returned.
	/// </summary>
	/// <param name="stringId">The stringId of the resource to retrieve.</param>
	/// <param name="culture">An object that represents the culture for which the resource is localized. Note that if the resource is not localized for this culture, the CurrentUICulture is automatically used to retrieve an alternate string resource.</param>
	public string GetString( string stringId, CultureInfo culture )
	{
		// A null culture falls back to the current UI culture.
		if ( culture == null )
			culture = Strings.Culture;
		// If the culture has no entry, ResourceManager falls back through its parent cultures to
		// the neutral resources.
		return _resourceManager.GetString( stringId, culture );
	}
	
	/// <summary>
	/// Provides access to the resources of the specified culture.
	/// </summary>
	public ResourceManager ResourceManager
	{
		get { return _resourceManager; }
	}

	/// <summary>
	/// Returns the culture as determined by the OS.
	/// </summary>
	public static CultureInfo Culture
	{
		// Read on every call, so a change to the UI culture applies to the next lookup.
		get { return CultureInfo.CurrentUICulture;}
	}
	
	/// <summary>
	/// One manager is shared by every Strings instance. It reads the resources embedded in this
	/// assembly under this base name.
	/// </summary>
	private static ResourceManager _resourceManager = new ResourceManager( "ElleVo.IO.InnovatorROV.LocalizedResources.Strings", Assembly.GetExecutingAssembly() );
	/// <summary>
	/// The property getters below pass this field to ResourceManager.GetString. When it is null,
	/// ResourceManager uses the current UI culture.
	/// </summary>
	private CultureInfo _culture;


	/// <summary>
	/// Gets the value of the widgetFilesOpened key.
	/// English string: Files failing to open
	/// </summary>
	public string widgetFilesOpened
	{
		// Like every getter below, this reads the resources on each access and returns null if the
		// key is missing.
		get { return _resourceManager.GetString( "widgetFilesOpened", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetDevicesDefined key.
	/// English string: Devices defined
	/// </summary>
	public string widgetDevicesDefined
	{
		get { return _resourceManager.GetString( "widgetDevicesDefined", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetFilesOpenedSize key.
	/// English string: File KB opened
	/// </summary>
	public string widgetFilesOpenedSize
	{
		get { return _resourceManager.GetString( "widgetFilesOpenedSize", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetDevicesCapability key.
	/// English string: Device capability
	/// </summary>
	public string widgetDevicesCapability
	{
		get { return _resourceManager.GetString( "widgetDevicesCapability", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetPathAbsolutePosition key.
	/// English string: WGS84
	/// </summary>
	public string widgetPathAbsolutePosition
	{
		// Returns only the text stored under this key. The code does no coordinate handling.
		get { return _resourceManager.GetString( "widgetPathAbsolutePosition", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetPathAltitude key.
	/// English string: Altitude (m)
	/// </summary>
	public string widgetPathAltitude
	{
		// The unit shown in this label is fixed text. It does not follow the configured altitude
		// unit.
		get { return _resourceManager.GetString( "widgetPathAltitude", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetPathLatency key.
	/// English string: Latency
	/// </summary>
	public string widgetPathLatency
	{
		get { return _resourceManager.GetString( "widgetPathLatency", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetPathMissedPackets key.
	/// English string: Missed Packets
	/// </summary>
	public string widgetPathMissedPackets
	{
		get { return _resourceManager.GetString( "widgetPathMissedPackets", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetPathOutOfOrderPackets key.
	/// English string: Out of Order Packets
	/// </summary>
	public string widgetPathOutOfOrderPackets
	{
		get { return _resourceManager.GetString( "widgetPathOutOfOrderPackets", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetTimeline_Device_Bytes key.
	/// English string: Device Communications: Bytes
	/// </summary>
	public string widgetTimeline_Device_Bytes
	{
		get { return _resourceManager.GetString( "widgetTimeline_Device_Bytes", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetTimeline_Device_Offset key.
	/// English string: Device Time Offset
	/// </summary>
	public string widgetTimeline_Device_Offset
	{
		get { return _resourceManager.GetString( "widgetTimeline_Device_Offset", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetTimeline_Device_DataGroup key.
	/// English string: Device Data
	/// </summary>
	public string widgetTimeline_Device_DataGroup
	{
		get { return _resourceManager.GetString( "widgetTimeline_Device_DataGroup", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetTimeline_Device_UpdateGroup key.
	/// English string: Device Updates to System
	/// </summary>
	public string widgetTimeline_Device_UpdateGroup
	{
		get { return _resourceManager.GetString( "widgetTimeline_Device_UpdateGroup", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetTimeline_Device_Decoded key.
	/// English string: Decoded and applied
	/// </summary>
	public string widgetTimeline_Device_Decoded
	{
		get { return _resourceManager.GetString( "widgetTimeline_Device_Decoded", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatus_Device_Bytes_Description key.
	/// English string: + to - older-to-newer (oldest last)
	/// </summary>
	public string widgetStatus_Device_Bytes_Description
	{
		// The text describes the sign order of the bytes display. Its value comes only from the
		// resources.
		get { return _resourceManager.GetString( "widgetStatus_Device_Bytes_Description", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusAge key.
	/// English string: Age
	/// </summary>
	public string widgetStatusAge
	{
		get { return _resourceManager.GetString( "widgetStatusAge", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusConnection key.
	/// English string: Connection
	/// </summary>
	public string widgetStatusConnection
	{
		get { return _resourceManager.GetString( "widgetStatusConnection", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusDeathDate key.
	/// English string: Starved Date
	/// </summary>
	public string widgetStatusDeathDate
	{
		// Used as a status label only. Its wording does not change any behaviour here.
		get { return _resourceManager.GetString( "widgetStatusDeathDate", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusBytesReceived key.
	/// English string: Bytes received
	/// </summary>
	public string widgetStatusBytesReceived
	{
		get { return _resourceManager.GetString( "widgetStatusBytesReceived", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusErrors key.
	/// English string: Last error
	/// </summary>
	public string widgetStatusErrors
	{
		get { return _resourceManager.GetString( "widgetStatusErrors", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusExceptions key.
	/// English string: Last exception
	/// </summary>
	public string widgetStatusExceptions
	{
		get { return _resourceManager.GetString( "widgetStatusExceptions", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusSentences key.
	/// English string: Sentences decoded
	/// </summary>
	public string widgetStatusSentences
	{
		get { return _resourceManager.GetString( "widgetStatusSentences", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusTandD key.
	/// English string: Timing and dropouts
	/// </summary>
	public string widgetStatusTandD
	{
		get { return _resourceManager.GetString( "widgetStatusTandD", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusTTBK key.
	/// English string: Time was blacked
	/// </summary>
	public string widgetStatusTTBK
	{
		// Label text only. Its key and text come only from the resources.
		get { return _resourceManager.GetString( "widgetStatusTTBK", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusUpdatesSent key.
	/// English string: Updates to System
	/// </summary>
	public string widgetStatusUpdatesSent
	{
		get { return _resourceManager.GetString( "widgetStatusUpdatesSent", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusDeviceValid key.
	/// English string: Has Data
	/// </summary>
	public string widgetStatusDeviceValid
	{
		get { return _resourceManager.GetString( "widgetStatusDeviceValid", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusDocumentRootStart key.
	/// English string: First valid position
	/// </summary>
	public string widgetStatusDocumentRootStart
	{
		get { return _resourceManager.GetString( "widgetStatusDocumentRootStart", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusFilePosition key.
	/// English string: File position
	/// </summary>
	public string widgetStatusFilePosition
	{
		get { return _resourceManager.GetString( "widgetStatusFilePosition", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusFileSize key.
	/// English string: File size
	/// </summary>
	public string widgetStatusFileSize
	{
		get { return _resourceManager.GetString( "widgetStatusFileSize", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusFilename key.
	/// English string: Filename
	/// </summary>
	public string widgetStatusFilename
	{
		get { return _resourceManager.GetString( "widgetStatusFilename", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusGroundTrackDateTime key.
	/// English string: Ground track time
	/// </summary>
	public string widgetStatusGroundTrackDateTime
	{
		get { return _resourceManager.GetString( "widgetStatusGroundTrackDateTime", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusGroundTrackFormat key.
	/// English string: Ground Track format
	/// </summary>
	public string widgetStatusGroundTrackFormat
	{
		get { return _resourceManager.GetString( "widgetStatusGroundTrackFormat", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusGroundTrackLatestPosition key.
	/// English string: Latest ground track
	/// </summary>
	public string widgetStatusGroundTrackLatestPosition
	{
		get { return _resourceManager.GetString( "widgetStatusGroundTrackLatestPosition", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusGroundTrackPositions key.
	/// English string: Ground track decoded
	/// </summary>
	public string widgetStatusGroundTrackPositions
	{
		get { return _resourceManager.GetString( "widgetStatusGroundTrackPositions", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusGroundTrackSpan key.
	/// English string: Ground track span
	/// </summary>
	public string widgetStatusGroundTrackSpan
	{
		get { return _resourceManager.GetString( "widgetStatusGroundTrackSpan", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusDateTime key.
	/// English string: Maximum Date Time
	/// </summary>
	public string widgetStatusDateTime
	{
		get { return _resourceManager.GetString( "widgetStatusDateTime", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusMessages key.
	/// English string: Messages extracted
	/// </summary>
	public string widgetStatusMessages
	{
		get { return _resourceManager.GetString( "widgetStatusMessages", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusMinDateTime key.
	/// English string: Minimum Date Time
	/// </summary>
	public string widgetStatusMinDateTime
	{
		get { return _resourceManager.GetString( "widgetStatusMinDateTime", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusNmeaMessages key.
	/// English string: NMEA messages from decoders
	/// </summary>
	public string widgetStatusNmeaMessages
	{
		get { return _resourceManager.GetString( "widgetStatusNmeaMessages", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetStatusTimelineEvents key.
	/// English string: Processed timeline update events
	/// </summary>
	public string widgetStatusTimelineEvents
	{
		get { return _resourceManager.GetString( "widgetStatusTimelineEvents", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetScrollToStart key.
	/// English string: Scroll to start
	/// </summary>
	public string widgetScrollToStart
	{
		get { return _resourceManager.GetString( "widgetScrollToStart", _culture ); }
	}
	
	/// <summary>
	/// Gets the value of the widgetMissing key.
	/// English string: N/A
	/// </summary>
	public string widgetMissing
	{
		// Shown where a status value is not available.
		get { return _resourceManager.GetString( "widgetMissing", _culture ); }
	}

}

}
