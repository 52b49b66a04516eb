/*
 * An exception that carries only a message, passed to the base Exception.
 */
using System;

namespace ElleVo.NetworkService.PubSub
{
    public class PubSubException : Exception
    {
        public PubSubException(string message) : base(message)
        {
        }
    }
}
