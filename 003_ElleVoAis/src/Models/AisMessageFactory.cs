/*
 * Extension methods that store AIS messages in Redis as serialized protobuf DTOs and read them
 * back, so each ToRedisValue pairs with the matching FromRedis method.
 */
using ElleVo.Ais.ProtoBuf;
using Google.Protobuf;
using StackExchange.Redis;

namespace ElleVo.Ais.Models;

internal static class AisMessageFactory
{
    public static RedisValue ToRedisValue(this AisMessageStatic staticMessage)
    {
        return staticMessage.ToDto().ToByteArray();
    }

    public static RedisValue ToRedisValue(this AisMessageDynamic message)
    {
        return message.ToDto().ToByteArray();
    }

    public static AisMessageDynamic DynamicFromRedis(this RedisValue value)
    {
        // The value must hold bytes written by the dynamic ToRedisValue; the static data needs
        // StaticFromRedis instead.
        var proto = AisDynamic.Parser.ParseFrom((byte[])value);
        return proto.FromDto();
    }

    public static AisMessageStatic StaticFromRedis(this RedisValue value)
    {
        var proto = AisStatic.Parser.ParseFrom((byte[])value);
        return proto.FromDto();
    }
}
