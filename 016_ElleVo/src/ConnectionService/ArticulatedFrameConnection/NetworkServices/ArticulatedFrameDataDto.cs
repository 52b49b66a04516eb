/*
 * Plain data records that the publisher fills from a frame's live state and passes to the pub/sub
 * client. Each record holds one articulated frame's geographic position and attitude, plus a list
 * of per-frame observations.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.NetworkServices
{
  internal class FrameObsDataDto
  {
    #region Properties

    public Guid Id { get; set; }

    /// <summary>
    /// The publisher writes Rotation in decimal degrees and the three offsets below in metres.
    /// </summary>
    public double Rotation { get; set; }

    public double Dx { get; set; }

    public double Dy { get; set; }

    public double Dz { get; set; }

    #endregion
  }

  internal class ArticulatedFrameDataDto
  {
    #region Properties

    public Guid Id { get; set; }

    public DateTime LastModifiedUtc { get; set; }

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public double Elevation { get; set; }

    public double Heading { get; set; }

    public double Pitch { get; set; }

    public double Roll { get; set; }

    /// <summary>
    /// Holds only the frames whose observation state was present and not Invalid when the job ran.
    /// </summary>
    public List<FrameObsDataDto> FrameObsData { get; set; }

    #endregion
  }
}
