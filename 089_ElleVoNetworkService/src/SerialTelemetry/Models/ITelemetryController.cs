/*
 * Controller contract: writes itself to XML, raises ConfigChanged, supports cleanup.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.NetworkService.SerialTelemetry.Models {
	public interface ITelemetryController {
		XElement ToXElement(XName name);

		event EventHandler ConfigChanged;

		void Cleanup();
	}
}
