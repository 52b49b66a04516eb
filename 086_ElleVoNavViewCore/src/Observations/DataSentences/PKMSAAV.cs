/*
 * Holds one vehicle attitude record that is built from values rather than parsed from text. A
 * factory turns the POSIX time into the system time the base sentence needs and sets every
 * property, and the private setters keep the record unchanged after that. MessageUtc is derived
 * from PosixTime on each read, so the two always agree.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    /// <summary>
    /// PKMSAAV sentence of a HUGIN/MUNIN AUV: attitude, course, altitude and velocities of the
    /// vehicle at a POSIX time. It reaches the program through its protobuf DTO (Pkmsaav).
    /// </summary>
    public class PKMSAAV : NmeaSentence, IMessageUtc
    {
        #region Factory Methods

        /// <summary>
        /// This is the only way to get an instance, because the constructor is private. Class is
        /// always "H" here. No argument is checked, so Invalid angles, lengths or speeds are stored
        /// as given.
        /// </summary>
        public static PKMSAAV Create(int id, double posixTime, Angle heading, Angle courseOverGround,
            Angle pitch, Angle roll, Length altitude, Speed forwardVelocity, Speed starboardVelocity)
        {
            // The system time kept by the base class comes from the same POSIX conversion that
            // MessageUtc uses, mapped through TimeController onto the system clock.
            var system = TimeController.SystemFromUtc(posixTime.FromUnixTime());
            return new PKMSAAV(system)
            {
                PosixTime = posixTime,
                Class = "H",
                Id = id,
                Heading = heading,
                CourseOverGround = courseOverGround,
                Pitch = pitch,
                Roll = roll,
                Altitude = altitude,
                ForwardVelocity = forwardVelocity,
                StarboardVelocity = starboardVelocity
            };
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor is private, so every instance goes through Create and gets its time
        /// stamp and its values in the same step.
        /// </summary>
        private PKMSAAV(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        #endregion

        #region Properties

        public double PosixTime { get; private set; }

        /// <summary>
        /// The UTC time is recomputed on each read instead of being stored, so it always follows
        /// PosixTime.
        /// </summary>
        public DateTime MessageUtc
        {
            get { return PosixTime.FromUnixTime(); }
        }

        public string Class { get; private set; }

        public int Id { get; private set; }

        public Angle Heading { get; private set; }

        public Angle CourseOverGround { get; private set; }

        public Angle Pitch { get; private set; }

        public Angle Roll { get; private set; }

        public Length Altitude { get; private set; }

        public Speed ForwardVelocity { get; private set; }

        public Speed StarboardVelocity { get; private set; }

        #endregion
    }
}
