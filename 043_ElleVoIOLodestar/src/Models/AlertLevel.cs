/*
 * Holds an alert level number and a predicate over T, both fixed at construction, with IsActive
 * and IsAcknowledged flags; Acknowledge sets the acknowledged flag, and nothing in the class
 * clears it.
 */
using System;
using System.Threading.Tasks;

namespace ElleVo.IO.Lodestar.Models
{
    internal class AlertLevel<T>
    {
        private readonly Func<T, bool> evaluationFunc;

        public AlertLevel(Func<T, bool> evaluationFunc, int level)
        {
            this.evaluationFunc = evaluationFunc;
            Level = level;
        }

        public int Level { get; }
        public bool IsActive { get; private set; }
        public bool IsAcknowledged { get; private set; }

        public void Acknowledge()
        {
            IsAcknowledged = true;
        }

        public Task EvaluateAsync()
        {
            return Task.CompletedTask;
        }
    }
}
