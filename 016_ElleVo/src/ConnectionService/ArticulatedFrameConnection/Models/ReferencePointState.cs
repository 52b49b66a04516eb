/*
 * Carries where a reference point was at one system time, in local, mapping and geographic
 * coordinates, and is filled in fluently by ReferencePoint.ApplyTransform.
 */
using System;
using ElleVo.Common.Coordinates;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models {
    class ReferencePointState {
        /// <summary>
        /// ReferencePoint.UpdateState compares against this instance by reference, so a state
        /// counts as invalid only when it is this very object.
        /// </summary>
        public static readonly ReferencePointState Invalid = new ReferencePointState {
                                                                 SystemTime = TimeSpan.MinValue,
                                                                 Geographic3D = Geographic3D.Invalid,
                                                                 Local = Engineering3D.Invalid,
                                                                 Mapping = Engineering3D.Invalid
                                                             };

        public TimeSpan SystemTime { get; set; }

        public Engineering3D Local { get; private set; }

        public Engineering3D Mapping { get; private set; }

        public Geographic3D Geographic3D { get; private set; }

        /// <summary>
        /// Each With method changes this instance and returns it rather than a copy, so calling one
        /// on Invalid would change the shared instance for every user.
        /// </summary>
        public ReferencePointState WithLocal(Engineering3D local) {
            Local = local;
            return this;
        }

        public ReferencePointState WithMapping(Engineering3D mapping) {
            Mapping = mapping;
            return this;
        }

        public ReferencePointState WithGeographic3D(Geographic3D geographic3D) {
            Geographic3D = geographic3D;
            return this;
        }
    }
}
