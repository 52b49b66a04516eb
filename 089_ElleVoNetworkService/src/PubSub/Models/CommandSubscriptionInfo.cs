/*
 * A command subscription: a handler that takes a topic id and a T and returns a TR, with an
 * optional filter expression. Equality ignores object identity, so a catalog can find a stored
 * entry again from a newly built instance.
 */
using System;
using System.Linq.Expressions;
using ElleVo.NetworkService.PubSub.Interfaces;

namespace ElleVo.NetworkService.PubSub.Models
{
    public class CommandSubscriptionInfo<T, TR> : ICommandSubscriptionInfo<T, TR>
    {
        public CommandSubscriptionInfo(Func<Guid, T, TR> subscriber)
            : this(subscriber, null)
        {
        }

        public CommandSubscriptionInfo(Func<Guid, T, TR> subscriber, Expression<Func<T, bool>> predicate)
        {
            OnCommand = subscriber;
            Predicate = predicate;
        }

        /// <summary>
        /// Matches Equals: equal instances have equal delegates, the same T and the same predicate
        /// body text, so they give the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (typeof(T).GetHashCode()) ^ (OnCommand.GetHashCode()) ^ (Predicate == null ? 0 : Predicate.Body.ToString().GetHashCode());
        }

        /// <summary>
        /// Two entries are equal when their delegates are equal and their predicate bodies print
        /// the same. The parameter name is part of the text, so p =&gt; p.Id &gt; 1 and q =&gt;
        /// q.Id &gt; 1 do not match. A null predicate compares as "".
        /// </summary>
        public override bool Equals(object obj)
        {
            var commandSubscriptionInfo = obj as ICommandSubscriptionInfo<T, TR>;
            if (commandSubscriptionInfo != null)
            {
                if (OnCommand.Equals(commandSubscriptionInfo.OnCommand))
                {
                    if(Object.Equals(Predicate == null ? "" : Predicate.Body.ToString(), commandSubscriptionInfo.Predicate == null ? "" : commandSubscriptionInfo.Predicate.Body.ToString()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region ICommandSubscriptionInfo<T, TR> Members

        public Func<Guid, T, TR> OnCommand { get; }

        private Func<T, bool> compiledpredicate;
        private Expression<Func<T, bool>> predicate;
        public Expression<Func<T, bool>>  Predicate {
            get {
                return predicate;
            }
            // Compiles as soon as a non-null expression is set, so the first filter call does not
            // pay the compile cost.
            set {
                //  Always force the compile when we set the predicate.
                predicate = value;
                if( predicate != null ) {
                    compiledpredicate = predicate.Compile();
                }
            }
        }
        /// <summary>
        /// Null means no filter; the catalog then treats every argument as matching.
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
