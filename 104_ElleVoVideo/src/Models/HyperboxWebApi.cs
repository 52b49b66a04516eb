/*
 * Defines the JSON shapes exchanged with the video server and three calls: one reads channel
 * names, one reads a channel and one writes a channel. DTO property names are spelled as the JSON
 * keys because Json.NET uses property names as keys by default. The calls use relative api-v1
 * paths, so the HttpClient needs a BaseAddress. They report a non-success status as null or false
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ElleVo.Common.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElleVo.Video.Models
{
	public class RecordingDto
	{
		public int enable { get; set; }
		public string extension { get; set; }
		public long max_size { get; set; }
		public int max_time { get; set; }
	}

	public class ShoreDto
	{
		public int enable { get; set; }
		public string mode { get; set; }
		public long bitrate { get; set; }
	}

	public class ChannelSettingsDto
	{
		public int enable { get; set; }
		public long bitrate { get; set; }
		public string streamname { get; set; }
		public string boxname { get; set; }
		public int deinterlace { get; set; }
		public RecordingDto recording { get; set; }
		public ShoreDto shore { get; set; }
		public string textoverlay { get; set; }
		public string textoverlay_props { get; set; }
		public int timeoverlay { get; set; }
		public string timeoverlay_props { get; set; }
	}

	public class RecordingStatusDto
	{
		public string current_file { get; set; }
	}

	public class SignallingDto
	{
		public string caps { get; set; }
		public string ip { get; set; }
		public int port { get; set; }
	}

	public class ShoreStatusDto
	{
		public SignallingDto signalling { get; set; }
	}

	public class ChannelStatusDto
	{
		public string diagnostic { get; set; }
		public string message { get; set; }
		public bool operational { get; set; }
		public RecordingStatusDto recording { get; set; }
		public ShoreStatusDto shore { get; set; }
		public SignallingDto signalling { get; set; }
		/// <summary>
		/// Json.NET puts every JSON key with no matching property into this dictionary on read and
		/// writes it back on serialize.
		/// </summary>
		[JsonExtensionData]
		public IDictionary<string, JToken> _additionalData { get; set; }
	}

	public class JsonData
	{
		[JsonExtensionData]
		public IDictionary<string, JToken> _additionalData { get; set; }
	}

	public class StatusDto
	{
		public string status { get; set; }
		public string message { get; set; }
	}

	static class HyperboxQuery
	{
		/// <summary>
		/// Returns the deserialized list on a success status and null otherwise; network errors
		/// from GetAsync and malformed JSON propagate as exceptions.
		/// </summary>
		public static async Task<IEnumerable<string>> GetChannelNames(HttpClient client)
		{
			var url = $"api-v1/video/server/inputs";
			List<string> result = null;
			var response = await client.GetAsync(url);
			if (response.IsSuccessStatusCode)
			{
				result = new List<string>();
				var responseData = await response.Content.ReadAsStringAsync();
				return JsonConvert.DeserializeObject<List<string>>(responseData);
			}
			return result;
		}

		/// <summary>
		/// Only the conversion is guarded: a JSON parse error still propagates, while a DTO missing
		/// shore or recording makes FromDto throw and gives null. Id is set after conversion, so
		/// the bitrates received stay as sent even if they fall outside the range Id would pick.
		/// </summary>
		public static async Task<HyperboxChannel> GetChannel(HttpClient client, string channelId)
		{
			var url = $"api-v1/video/server/{channelId}";
			var response = await client.GetAsync(url);
			if (response.IsSuccessStatusCode)
			{
				var results = new List<HyperboxChannel>();
				var responseData = await response.Content.ReadAsStringAsync();
				var channelSettings = JsonConvert.DeserializeObject<ChannelSettingsDto>(responseData);
				try
				{
					var channel = HyperboxChannel.FromDto(channelSettings);
					channel.Id = channelId;
					return channel;
				}
				catch
				{
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Posts the channel's settings as UTF-8 JSON to the path of its Id and returns true only
		/// for a success status.
		/// </summary>
		public static async Task<bool> SetChannel(HttpClient client, HyperboxChannel channel)
		{
			var channelId = channel.Id;
			var dto = HyperboxChannel.ToDto(channel);

			var url = $"api-v1/video/server/{channelId}";
			var httpContent = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");

			var response = await client.PostAsync(url, httpContent);

			if (response.IsSuccessStatusCode)
			{
				return true;
			}

			return false;
		}
	}
}
