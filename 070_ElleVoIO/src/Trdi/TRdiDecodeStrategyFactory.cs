/*
 * Builds the decode strategy named by the Type attribute of the configuration's Strategy child
 * element. Each recognized name maps to one strategy class, which is created with the given parent
 * and then loaded from that same Strategy element through FromXElement. The match is an exact,
 * case-sensitive comparison against five names. Any other value throws NotImplementedException,
 * and a missing Strategy element or Type attribute throws NullReferenceException when it is
 * dereferenced.
 */
using ElleVo.IO.Trdi.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System.Xml.Linq;
using System;

namespace ElleVo.IO.Trdi
{
    internal static class TrdiDecodeStrategyFactory
    {
        /// <summary>
        /// Initializes a <see cref="TRdiDecodeStrategy"/> using the supplied configuration element.
        /// </summary>
        /// <param name="config">The configuration element.</param>
        /// <param name="parent">An <see cref="IUniqueName"/> interface that identifies the parent.</param>
        /// <returns>The newly initialized <see cref="TRdiDecodeStrategy"/>.</returns>
        public static TRdiDecodeStrategy Create(XElement config, IUniqueName parent)
        {
            // Create the actual decode strategy based on the type attribute.
            XElement strategyElement = config.Element("Strategy");
            XAttribute typeAttribute = strategyElement.Attribute("Type");

            if (typeAttribute.Value == "Pd4DecodeStrategy")
            {
                Pd4DecodeStrategy pd4Strategy = new Pd4DecodeStrategy(parent);
                // Settings are read from the Strategy element itself, not from config. This
                // matches the element name that TRdiPD4Driver.ConfigToXElement writes.
                pd4Strategy.FromXElement(strategyElement);
                return pd4Strategy;
            }

            if (typeAttribute.Value == "Pd5DecodeStrategy")
            {
                Pd5DecodeStrategy pd5Strategy = new Pd5DecodeStrategy(parent);
                pd5Strategy.FromXElement(strategyElement);
                return pd5Strategy;
            }

            if (typeAttribute.Value == "Pd3DecodeStrategy")
            {
                Pd3DecodeStrategy pd3Strategy = new Pd3DecodeStrategy(parent);
                pd3Strategy.FromXElement(strategyElement);
                return pd3Strategy;
            }

            if (typeAttribute.Value == "Pd0DecodeStrategy")
            {
                Pd0DecodeStrategy pd0Strategy = new Pd0DecodeStrategy(parent);
                pd0Strategy.FromXElement(strategyElement);
                return pd0Strategy;
            }
            if (typeAttribute.Value == "AsciiEnsembleStrategy")
            {
                var asciiEnsembleStrategy = new AsciiEnsembleStrategy(parent);
                asciiEnsembleStrategy.FromXElement(strategyElement);
                return asciiEnsembleStrategy;
            }

            // Reached for any Type value not listed above, for example "Pd1DecodeStrategy", so
            // loading that configuration fails with this exception.
            throw new NotImplementedException();
        }
    }
}
