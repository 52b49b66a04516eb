/*
 * Rebuilds the list of remote points from the device. It sends "SYS RP" and "SYS RPHV" in turn and
 * parses each reply line by line. Each line is merged into the point keyed by its index field,
 * creating the point on first sight. Index "1" is skipped because it is the internal IMU.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.Models
{
    class RemotePointManager : ConfigSection
    {
        private readonly Dictionary<string, LodestarRemotePoint> remotePoints;

        private static string IMUId = "1";

        public RemotePointManager(ILodestarIO io) : base(io)
        {
            remotePoints = new Dictionary<string, LodestarRemotePoint>();
        }

        public IEnumerable<LodestarRemotePoint> RemotePoints => remotePoints.Values;

        public override async Task SyncWithDeviceAsync()
        {
            // Clearing first means points no longer reported by the device disappear. Lines from
            // the second command then merge into the points created by the first.
            remotePoints.Clear();

            var reply = await Io.SendCommandAndGetReplyAsync("SYS RP");
            ParseConfig(reply);

            var replyHeave = await Io.SendCommandAndGetReplyAsync("SYS RPHV");
            ParseConfig(replyHeave);
        }

        private void ParseConfig(string value)
        {
            using (var sr = new StringReader(value))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    var parts = line.SplitMessage();
                    ParseLine(parts);
                }
            }
        }

        public void ParseLine(string[] args)
        {
            // A line that fails the check is only traced; its fields are still read below.
            if (!args.CheckSys())
            {
                Trace.WriteLine("Attempt to parse invalid remote point line: " + string.Join(" ", args) + " ");
            }

            var id = args.GetField(SysFields.Index);
            if (id == IMUId) // don't include the internal IMU in the remote points
            {
                return;
            }

            var remotePoint = GetOrCreate(id);

            ParseMessage(remotePoint, args);
        }

        public void ParseMessage(LodestarRemotePoint point, string[] args)
        {
            // The line is parsed into a copy of the config, then handed to UpdateConfig, which
            // copies it again before storing it.
            var newConfig = new LodestarRemotePointConfig(point.Config);
            newConfig.ParseMessage(args);
            point.UpdateConfig(newConfig);
        }

        private LodestarRemotePoint GetOrCreate(string id)
        {
            if (!remotePoints.ContainsKey(id))
            {
                // A new point starts from a config built from its id alone, and later lines fill
                // in the rest.
                var point = new LodestarRemotePoint(new LodestarRemotePointConfig(id), Io);
                remotePoints.Add(id, point);
                return point;
            }

            return remotePoints[id];
        }
    }
}
