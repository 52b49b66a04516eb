using System;
using System.Net.Sockets;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    /// <summary>
    /// A test that needs a redis-server on 127.0.0.1, port REDIS_TEST_PORT (6390 when unset), e.g.
    /// started with: redis-server --port 6390 --bind 127.0.0.1 --save '' --daemonize yes.
    /// Without one the test is skipped and says so.
    /// </summary>
    public sealed class RedisFactAttribute : FactAttribute
    {
        public static int Port
        {
            get
            {
                var text = Environment.GetEnvironmentVariable("REDIS_TEST_PORT");
                return int.TryParse(text, out int port) ? port : 6390;
            }
        }

        public RedisFactAttribute()
        {
            if (!IsReachable(Port))
            {
                Skip = $"no redis-server reachable on 127.0.0.1:{Port} (start one with: redis-server --port {Port} --bind 127.0.0.1 --save '' --daemonize yes, or set REDIS_TEST_PORT)";
            }
        }

        private static bool IsReachable(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.BeginConnect("127.0.0.1", port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1)))
                        return false;
                    client.EndConnect(connect);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
