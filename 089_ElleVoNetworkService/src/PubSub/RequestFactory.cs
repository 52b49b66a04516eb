/*
 * Packs a typed value into a Request with a sequence number, the topic, the type's full name and
 * the serialized argument.
 */
using System.Threading;
using ElleVo.NetworkServices.DataService;
using ElleVo.NetworkService.PubSub.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.PubSub
{
    public static class RequestFactory
    {
        private static int seq;

        public static Request Create<T>(string topic, T value)
        {
            return new Request
            {
                Seq = (byte)Interlocked.Increment(ref seq),
                Topic = topic,
                TypeName = Utils.GetFullTypeName<T>(),
                Arg = NetworkSerializer.Serialize(value)
            };
        }
    }
}
