/*
 * Creates calculations either from a localized type name picked by a user or from a saved XML
 * element. Three built-in types are matched first. After that, every ICalculationFactory resolved
 * from the IoC container is tried, and that set is fetched once and cached. CalculationTypeNames
 * lists the selectable names. Create(XElement) matches on the stored Type attribute instead of the
 * display name and asks each factory in turn, taking the first non-null result.
 */
using Caliburn.Micro;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public static class CalculationFactory
    {
        /// <summary>
        /// The container is queried only when Value is first read, not at type initialisation, and
        /// that enumerable is reused afterwards.
        /// </summary>
        private static Lazy<IEnumerable<ICalculationFactory>> calculationFactories =
            new Lazy<IEnumerable<ICalculationFactory>>(() => IoC.GetAll<ICalculationFactory>());

        public static IEnumerable<string> CalculationTypeNames
        {
            get
            {
                yield return Calculations.LocalizedResources.Strings.RigidBody;
                yield return Calculations.LocalizedResources.Strings.HorizontalKalman;
                yield return Calculations.LocalizedResources.Strings.StaticDraft;

                // Plug-in factory names follow the three built-ins, which keep their fixed order,
                // and are sorted alphabetically by TypeName.
                foreach (var factory in calculationFactories.Value.OrderBy(i => i.TypeName))
                {
                        yield return factory.TypeName;
                }
            }
        }

        public static ICalculation Create(string typeName, string defaultName)
        {
            if (typeName == Calculations.LocalizedResources.Strings.RigidBody)
            {
                return new InterpolatedRigidBodyCalc(Guid.NewGuid()) { Name = defaultName };
            }
            else if (typeName == Calculations.LocalizedResources.Strings.HorizontalKalman)
            {
                return new HorizontalKalmanFilterCalculationAdapter(Guid.NewGuid()) { Name = defaultName };
            }
            else if (typeName == Calculations.LocalizedResources.Strings.CurrentProfileLogging)
            {
                return new CurrentProfileLoggingCalc(Guid.NewGuid()) { Name = defaultName };
            }
            else if (typeName == Calculations.LocalizedResources.Strings.StaticDraft)
            {
                return new StaticDraftCalculation(Guid.NewGuid()) { Name = defaultName };
            }

            // Factories are tried in container order, not sorted order, so if two factories share
            // a TypeName the first one returned wins.
            foreach (var factory in calculationFactories.Value)
            {
                if (typeName == factory.TypeName)
                {
                    return factory.CreateCalculation(Guid.NewGuid(), defaultName);
                }
            }

            // When nothing matches, the unmatched type name is passed as the exception's parameter
            // name.
            throw new ArgumentOutOfRangeException(typeName);
        }

        public static ICalculation Create(XElement element)
        {
            // Null when the Type attribute is absent; that matches no built-in and falls through
            // to the factories.
            var typeName = (string)element.Attribute("Type");

            if (typeName == "Interpolated")
            {
                return new InterpolatedRigidBodyCalc(element);
            }
            else if (typeName == "Kalman")
            {
                return new HorizontalKalmanFilterCalculationAdapter(element);
            }
            else if (typeName == "StaticDraft")
            {
                return new StaticDraftCalculation(element);
            }

            // Each factory must return null for elements it does not own, because the first
            // non-null result ends the search.
            foreach (var factory in calculationFactories.Value)
            {
                var item = factory.CreateCalculation(element);
                if (item != null)
                {
                        return item;
                }
            }

            throw new ArgumentOutOfRangeException(typeName);
        }
    }
}
