/*
 * Holds contour settings for one DTM, matched by Id: whether contours are generated, the elevation
 * interval, the sampling grid spacing, line graphics, and the most recent contour result. The
 * parameterless constructor sets defaults of a 20 m or 50 ft interval with spacing twice that. The
 * Guid constructor finds the DTM through Caliburn.Micro's IoC and scales both values from its
 * point count and grid spacing. The XElement constructor restores what ToXElement writes.
 * CreateContours fills Contours through Contour.CreateContours and then raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Caliburn.Micro;

using ElleVo.Common.Conrec;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Surface.SqlSurface.Models
{
    public class ContourConfiguration
    {
        public ContourConfiguration()
        {
            this.ContoursEnabled = false;

            // Metres or feet follows the global projected unit of measure.
            this.Interval = Length.Projected2DUnitOfMeasureCode == LengthUnit.Metre ? Length.FromMetres(20) : Length.FromFeet(50);

            this.GridSpacing = this.Interval.Multiply(2);

            this.Graphics = new Graphics();
        }

        /// <summary>
        /// Keeps the defaults when there is no provider or no DTM with this id. When the DTM has
        /// two or fewer points, both multipliers stay 0 and both settings fall back to 10.
        /// </summary>
        public ContourConfiguration(Guid id)
            : this()
        {
            Id = id;

            var dtmProvider = IoC.Get<IQueryableDtmProvider>(null);

            if (dtmProvider != null)
            {
                var dtm = dtmProvider.Dtms.OfType<IDtm>().FirstOrDefault(i => i.Id == id);

                if (dtm != null)
                {
                    double multiplier = 0;
                    double contourMultiplier = 0;

                    // Larger models get coarser values. Example: a grid spacing of 3 with
                    // 2,000,000 points gives 6 for both multiplier and contourMultiplier.
                    if (dtm.NumPoints > 2)
                    {
                        multiplier = dtm.GridSpacing;

                        if (dtm.NumPoints < 1000000)
                        {
                            contourMultiplier = multiplier;
                            multiplier *= 2;
                        }
                        else if (dtm.NumPoints < 5000000)
                        {
                            multiplier *= 2;
                            contourMultiplier = multiplier;
                        }
                        else if (dtm.NumPoints < 10000000)
                        {
                            contourMultiplier = multiplier * 2;
                            multiplier *= 4;
                        }
                        else
                        {
                            multiplier *= 10;
                            contourMultiplier = multiplier;
                        }
                    }

                    // baseValue is the step to round to, and anything 100 or above is rounded to
                    // 10s. Examples: 6 becomes 10, 37 becomes 50, and 150 stays 150.
                    int baseValue = 10;

                    if (multiplier < 10)
                    {
                        baseValue = 10;
                    }
                    else if (multiplier < 20)
                    {
                        baseValue = 20;
                    }
                    else if (multiplier < 50)
                    {
                        baseValue = 50;
                    }
                    else if (multiplier < 100)
                    {
                        baseValue = 100;
                    }

                    //round to the nearest baseValue
                    int roundedMultiplier = (int)Math.Round(multiplier / baseValue, MidpointRounding.AwayFromZero) * baseValue;
                    // A multiplier under half of baseValue rounds to 0, so 10 is used instead.
                    if (roundedMultiplier == 0)
                    {
                        roundedMultiplier = 10;
                    }

                    this.GridSpacing = Length.Projected2DUnitOfMeasureCode == LengthUnit.Metre ? Length.FromMetres(roundedMultiplier) : Length.FromFeet(roundedMultiplier);

                    int contourBaseValue = 2;

                    if (contourMultiplier < 2)
                    {
                        contourBaseValue = 2;
                    }
                    else if (contourMultiplier < 5)
                    {
                        contourBaseValue = 5;
                    }
                    else if (contourMultiplier < 10)
                    {
                        contourBaseValue = 10;
                    }
                    else if (contourMultiplier < 20)
                    {
                        contourBaseValue = 20;
                    }
                    else if (contourMultiplier < 50)
                    {
                        contourBaseValue = 50;
                    }
                    else if (contourMultiplier < 100)
                    {
                        contourBaseValue = 100;
                    }

                    // Examples: 1.5 becomes 2, 3 becomes 5, and 6 becomes 10. Results of 0 fall
                    // back to 10 below.
                    var roundedIntervalMultiplier = (int)Math.Round(contourMultiplier / contourBaseValue, MidpointRounding.AwayFromZero) * contourBaseValue;
                    if (roundedIntervalMultiplier == 0)
                    {
                        roundedIntervalMultiplier = 10;
                    }

                    this.Interval = Length.Projected2DUnitOfMeasureCode == LengthUnit.Metre ? Length.FromMetres(roundedIntervalMultiplier) : Length.FromFeet(roundedIntervalMultiplier);
                }

            }

        }

        /// <summary>
        /// A missing Id attribute makes the Guid cast throw. A missing GenerateContourOnLoad reads
        /// as true, unlike the false default. Any other missing element keeps its default.
        /// </summary>
        public ContourConfiguration(XElement xElement)
            : this()
        {
            Id = (Guid)xElement.Attribute("Id");

            ContoursEnabled = ((bool?)xElement.Element("GenerateContourOnLoad")).GetValueOrDefault(true);

            var xGraphics = xElement.Element("Graphics");
            if (xGraphics != null)
            {
                Graphics = new Graphics(xGraphics);
            }

            var xInterval = xElement.Element("Interval");
            if (xInterval != null)
            {
                Interval = new Length(xInterval);
            }

            var xGridSpacing = xElement.Element("GridSpacing");
            if (xGridSpacing != null)
            {
                GridSpacing = new Length(xGridSpacing);
            }
        }

        public Guid Id { get; private set; }

        public bool ContoursEnabled { get; set; }

        public Graphics Graphics { get; set; }

        public Length Interval { get; set; }

        public Length GridSpacing { get; set; }

        public IList<Tuple<double, IList<System.Windows.Point>>> Contours { get; set; }

        /// <summary>
        /// Writes the same element names the XElement constructor reads, so saved settings load
        /// back. Graphics, Interval and GridSpacing must not be null.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var xml = new XElement(name, new XAttribute("Id", Id));

            xml.Add(new XElement("GenerateContourOnLoad", ContoursEnabled));

            xml.Add(this.Graphics.ToXElement("Graphics"));

            xml.Add(this.Interval.ToXElement("Interval"));

            xml.Add(this.GridSpacing.ToXElement("GridSpacing"));

            return xml;
        }

        public event EventHandler<EventArgs> Changed;
        /// <summary>
        /// Copies the handler to a local first, so a subscriber removed between the check and the
        /// call cannot cause a null invocation.
        /// </summary>
        public void NotifyChanged()
        {
            var handler = Changed;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uses the passed dtm, or else looks up the DTM with this Id. Changed is raised every
        /// time, whether contours were built or cleared.
        /// </summary>
        public void CreateContours(IDtm dtm = null)
        {
            if (ContoursEnabled)
            {
                dtm = dtm ?? IoC.Get<IQueryableDtmProvider>(null).Dtms?.OfType<IDtm>().FirstOrDefault(i => i.Id == Id);

                // Null when no DTM was found or the spacing is under half a cell.
                Contours = Contour.CreateContours(this, dtm);
            }
            else
            {
                Contours = null;
            }

            NotifyChanged();
        }
    }
}
