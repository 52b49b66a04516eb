/*
 * An update subscription: a callback taking a topic id and a T, with an optional filter
 * expression. Equality is based on the callback and the predicate text, so an instance built later
 * for unsubscribing matches the stored one.
 */
using System;
using System.Linq.Expressions;
using ElleVo.NetworkService.PubSub.Interfaces;

namespace ElleVo.NetworkService.PubSub.Models
{
    public class SubscriptionInfo<T> : ISubscriptionInfo<T>
    {
        public SubscriptionInfo(Action<Guid, T> onUpdate)
            : this(onUpdate, null)
        {
        }

        public SubscriptionInfo(Action<Guid, T> onUpdate, Expression<Func<T, bool>> predicate)
        {
            OnUpdate = onUpdate;
            Predicate = predicate;
        }

        /// <summary>
        /// Equal instances share the delegate, T and predicate body text, so they hash alike. Note
        /// that OnUpdate has a public setter, which changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (typeof(T).GetHashCode()) ^ (OnUpdate.GetHashCode()) ^ (Predicate == null ? 0 : Predicate.Body.ToString().GetHashCode());
        }

        /// <summary>
        /// Any ISubscriptionInfo&lt;T&gt; can be equal to this instance. The predicate body must
        /// print identically, parameter names included; a missing predicate compares as an empty
        /// string.
        /// </summary>
        public override bool Equals(object obj)
        {
            var subscriptionInfo = obj as ISubscriptionInfo<T>;
            if (subscriptionInfo != null)
            {
                if (OnUpdate.Equals(subscriptionInfo.OnUpdate))
                {
                    if(Object.Equals(Predicate == null ? "" : Predicate.Body.ToString(), subscriptionInfo.Predicate == null ? "" : subscriptionInfo.Predicate.Body.ToString()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region ISubscriptionInfo<T> Members

        /// <summary>
        /// Called by publishers with the topic id and the payload when the predicate accepts it.
        /// </summary>
        public Action<Guid, T> OnUpdate { get; set; }

        private Func<T, bool> compiledpredicate;
        private Expression<Func<T, bool>> predicate;
        public Expression<Func<T, bool>>  Predicate {
            get {
                return predicate;
            }
            // Compiles a non-null expression at once, so the compile happens when subscribing, not
            // when publishing.
            set {
                //  Always force the compile when we set the predicate.
                predicate = value;
                if( predicate != null ) {
                    compiledpredicate = predicate.Compile();
                }
            }
        }
        /// <summary>
        /// Falls back to compiling on first read if no compiled form is stored yet. Null means the
        /// subscription accepts every payload.
        /// </summary>
        public Func<T, bool > CompiledPredicate {
            get {
                if (compiledpredicate == null && Predicate != null) {
                    compiledpredicate= Predicate.Compile();
                }
                return compiledpredicate;
            }
            private set {
                compiledpredicate = value;
            }
        }

        #endregion
    }
}
