/*
 * A subscription record that pairs a settable update callback with a filter expression over the
 * payload and a compiled delegate form of that filter.
 */
using System;
using System.Linq.Expressions;

#pragma warning disable 1591

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    public interface ISubscriptionInfo<T> : ISubscriptionInfo
    {
        Action<Guid, T> OnUpdate { get; set; }

        Expression<Func<T, bool>> Predicate
        {
            get;
            set;
        }

        Func<T, bool> CompiledPredicate { get; }
    }
}
