/*
 * Packs a value into a Response holding its type name and serialized bytes. A null value yields
 * null instead of a Response.
 */
using ElleVo.NetworkServices.DataService;
using ElleVo.NetworkService.PubSub.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.PubSub
{
    public static class ResponseFactory
    {
        public static Response Create<T>(T value)
        {
            return value != null ? new Response
            {
                TypeName = Utils.GetFullTypeName<T>(),
                Arg = NetworkSerializer.Serialize(value)
            } : null;
        }
    }
}
