/*
 * Two handler contracts for commands on a Guid topic: one returns a Response, and the other
 * returns a TR.
 */
using System;

using ElleVo.NetworkServices.DataService;

#pragma warning disable 1591

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    public interface ICommandSubscriber<T>
    {
        Response OnCommand(Guid topicId, T args);
    }

    public interface ICommandSubscriber<TC, TR>
    {
        TR OnCommand(Guid topicId, TC args);
    }
}
