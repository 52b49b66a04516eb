using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Vehicles.Models
{
    /// <summary>
    /// Defines a navigable location relative to the ElleVo.Common.SystemsOriginDTO 
    /// of the vehicle (e.g. sensor, boom end) where all other sensors, booms, and 
    /// goal coordinates are measured from with all sensor and boom misalignments
    /// relative to the SystemsOriginDTO.
    /// 
    /// This class is a local coordinate in 3D space that is relative to SystemsOriginDTO
    /// that can have additional error tolerance specified.  This is useful for a 
    /// front bumper offset.
    /// </summary>
    public class OffsetLocationDTO : ILeverArm, IUniqueName
    {
        /// <summary>
        /// New locations start at the origin with zero sigma, every symbol label, error ellipse and
        /// history trail hidden, and no tolerance.
        /// </summary>
        public OffsetLocationDTO(Guid id)
        {
            Id = id;

            Name = "Offset";
            Offset = new Engineering3D();
            SigmaOffset = new Engineering3D();
            SymbolConfig = new SymbolTextEntityConfig();
            SymbolConfig.Text.IsVisible = false;
            ErrorEllipseConfig = new AnnotatedEllipseEntityConfig();
            ErrorEllipseConfig.Text.IsVisible = false;
            ErrorEllipseConfig.IsVisible = false;
            ToleranceOption = ToleranceOption.None;
            FixedRadius = Length.Empty;

            HistoryConfig = new SymbolEntityConfig();
            HistoryConfig.IsVisible = false;
            HistoryConfig.Symbol.Size = 2.0;
            // History keeps 10 points at 60 second spacing, spanning roughly ten minutes.
            HistoryInterval = TimeSpan.FromSeconds(60);
            HistoryLength = 10;
        }

        /// <summary>
        /// Copy constructor: the offsets and display configs are rebuilt through their own copy
        /// constructors so edits to the copy do not reach the source, while Id is copied too, so
        /// both objects share an identity until WithId changes it.
        /// </summary>
        public OffsetLocationDTO(OffsetLocationDTO other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Offset = new Engineering3D(other.Offset);
            SigmaOffset = new Engineering3D(other.SigmaOffset);
            SymbolConfig = new SymbolTextEntityConfig(other.SymbolConfig);
            ErrorEllipseConfig = new AnnotatedEllipseEntityConfig(other.ErrorEllipseConfig);
            HistoryConfig = new SymbolEntityConfig(other.HistoryConfig);
            HistoryInterval = other.HistoryInterval;
            HistoryLength = other.HistoryLength;
            FixedRadius = other.FixedRadius;
            ToleranceOption = other.ToleranceOption;
        }

        /// <summary>
        /// Changes this instance in place and returns it for chaining; it does not make a new
        /// object.
        /// </summary>
        public OffsetLocationDTO WithId(Guid id)
        {
            Id = id;
            return this;
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Engineering3D Offset { get; set; }
        public Engineering3D SigmaOffset { get; set; }
        public SymbolTextEntityConfig SymbolConfig { get; set; }
        public AnnotatedEllipseEntityConfig ErrorEllipseConfig { get; set; }
        public SymbolEntityConfig HistoryConfig { get; set; }
        public TimeSpan HistoryInterval { get; set; }
        public int HistoryLength { get; set; }
        public Length FixedRadius { get; set; }
        public ToleranceOption ToleranceOption { get; set; }
    }
}
