/*
 * Maps each TssMessageType to a new strategy bound to the given device.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.IO.Tss.Models
{
    public class TssStrategyFactory
    {
        /// <summary>
        /// Create an instance of the supplied strategy
        /// </summary>
        /// <param name="device">the parent device</param>
        /// <param name="tssMessageType">the chosen strategy</param>
        public static TssStrategy CreateTssStrategy(IUniqueName device, TssMessageType tssMessageType)
        {
            // Every call builds a new instance, so strategies are not shared between callers.
            switch (tssMessageType)
            {
                case TssMessageType.Bmt1:
                    return new Bmt1Strategy(device);

                case TssMessageType.Bmt2:
                    return new Bmt2Strategy(device);

                case TssMessageType.TSS3:
                    return new Tss3Strategy(device);

                case TssMessageType.Custom:
                    return new TssCustomStrategy(device);

                case TssMessageType.TSS2:
                    return new Tss2Strategy(device);

                case TssMessageType.CustomRemoteMotion:
                    return new CustomRemoteMotionStrategy(device);

                // None yields null rather than a strategy, so callers must check the result before
                // using it.
                case TssMessageType.None:
                    return null;

                case TssMessageType.TSS1:
                    return new Tss1Strategy(device);

                case TssMessageType.TSS440:
                    return new Tss440Strategy(device);

                // Any value outside the listed cases, such as an arbitrary integer cast to the
                // enum, throws ArgumentOutOfRangeException carrying the value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(tssMessageType), tssMessageType, null);
            }
        }
    }
}
