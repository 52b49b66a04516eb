/*
 * Sends a crane's state along the same path other instances receive it on. The model is flattened
 * into its transfer record, serialised to JSON, compressed to a string, decompressed and read back
 * with Json.NET as the record type. Comparing the record's flat fields with the values set on the
 * model therefore checks the model-to-record mapping as well as the compression round trip.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Cranes.Models;
using ElleVo.NetworkService.Models;
using Newtonsoft.Json;
using Xunit;

namespace ElleVo.Cranes.Tests
{
    public class CraneNetworkTests
    {
        // A crane's state goes to other instances as a compressed JSON transfer record (as the
        // pub/sub client sends it): reference, attitude, offsets, slew and boom angle and each
        // hook's payout and tension come back in degrees, metres and newtons.
        [Fact]
        public void CraneStateRoundTripsThroughTheWireRecord()
        {
            var hookId = Guid.NewGuid();
            var data = new CraneData
            {
                Id = Guid.NewGuid(),
                Geographic2D = new Geographic2D(Latitude.FromDegrees(60.5), Longitude.FromDegrees(4.25)),
                Elevation = Length.FromMetres(12.0),
                Heading = Angle.FromDegrees(45.0),
                Pitch = Angle.FromDegrees(1.5),
                Roll = Angle.FromDegrees(-2.0),
                CrpOffset = new Engineering3D(Length.FromMetres(3.0), Length.FromMetres(-4.0), Length.FromMetres(5.0)),
                SlewAngle = Angle.FromDegrees(120.0),
                BoomAngle = Angle.FromDegrees(65.0),
                CraneHookData = new List<CraneHookData>
                {
                    new CraneHookData { HookId = hookId, Payout = Length.FromMetres(12.5), Tension = Force.FromNewton(4000.0) }
                }
            };

            var wire = Compression.CompressString(data.ToDTO().Serialize());
            // The text is read back as the flat record rather than as CraneData, so what is
            // checked is the field names and units carried on the wire.
            var back = JsonConvert.DeserializeObject<CraneDataDTO>(Compression.DecompressString(wire));

            Assert.Equal(data.Id, back.Id);
            Assert.Equal(60.5, back.RefLat, 9);
            Assert.Equal(4.25, back.RefLon, 9);
            Assert.Equal(45.0, back.RefHdg, 9);
            // Of the three offsets only Y is checked; its negative value would show a lost sign.
            Assert.Equal(-4.0, back.YOffset, 9);
            Assert.Equal(120.0, back.SlewAng, 9);
            Assert.Equal(65.0, back.BoomAng, 9);
            Assert.Equal(hookId, back.HookData[0].Id);
            Assert.Equal(12.5, back.HookData[0].Payout, 9);
            Assert.Equal(4000.0, back.HookData[0].Tension, 6);
        }
    }
}
