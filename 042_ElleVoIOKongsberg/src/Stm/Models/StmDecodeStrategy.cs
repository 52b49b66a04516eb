/*
 * Turns each split STM sentence into an StmMessage and publishes its vertical and horizontal
 * clearance to two child distance sources created at construction. It then reports the sentence
 * through NotifyNewDataSentence. Serialization is left to StmStrategyBase.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Kongsberg.Stm.Models
{
    class StmDecodeStrategy : StmStrategyBase
    {
        private readonly DataSource<DistanceObservation> verticalClearanceDataSource;
        private readonly DataSource<DistanceObservation> horizontalClearanceDataSource;

        public StmDecodeStrategy(IUniqueName parent) : base(parent, "STM", typeof(StmMessage))
        {
            verticalClearanceDataSource = DataSource.AddChild<DistanceObservation>(
                "VerticalClearance", "Vertical Clearance");

            horizontalClearanceDataSource = DataSource.AddChild<DistanceObservation>(
                "HorizontalClearance", "Horizontal Clearance");
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement element)
        {
            if (element == null) return;
            base.FromXElement(element);
        }

        /// <summary>
        /// Parse errors from the StmMessage constructor propagate to the caller, so the stale
        /// monitor is reset only after a message parsed; otherwise this returns true.
        /// </summary>
        public override bool Decode(TimeSpan systemTime,  string[] split,  byte[] data)
        {
            StmMessage message = new StmMessage(systemTime, split)
            {
                Latency = Latency,
                Data = data,
            };

            StaleDataMonitor.PetTheDog();

            // Vertical clearance comes from LocalVerticalOffset and horizontal from
            // LocalHorizontalOffset, both stamped with the message's ActualSystemTime.
            verticalClearanceDataSource.Publish(message.GetVerticalClearanceObservation());
            horizontalClearanceDataSource.Publish(message.GetHorizontalClearanceObservation());

            NotifyNewDataSentence(message);

            return true;
        }
    }
}
