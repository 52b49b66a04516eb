/*
 * A subscription record for a command handler that returns TR, with a settable filter expression
 * over T and a compiled delegate form of that filter.
 */
using System;
using System.Linq.Expressions;

#pragma warning disable 1591

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    public interface ICommandSubscriptionInfo<T, out TR> : ISubscriptionInfo
    {
        Func<Guid, T, TR> OnCommand { get; }

        Expression<Func<T, bool>> Predicate
        {
            get;
            set;
        }

        Func<T, bool> CompiledPredicate { get; }
    }
}
