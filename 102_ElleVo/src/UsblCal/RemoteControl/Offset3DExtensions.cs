using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.RemoteControl.GrpcUsbl;

namespace ElleVo.UsblCal.RemoteControl
{
    /// <summary>
    /// Offsets and lever arms in the messages of Extensions: X, Y and Z in metres. An absent message reads as no offset.
    /// </summary>
    internal static class Offset3DExtensions
    {
        public static Offset3DDto ToDto(this Engineering3D item)
        {
            return new Offset3DDto { X = item.X.Metres, Y = item.Y.Metres, Z = item.Z.Metres };
        }

        public static Engineering3D FromDto(this Offset3DDto dto)
        {
            if (dto == null)
            {
                return Engineering3D.Zero;
            }
            return new Engineering3D(Length.FromMetres(dto.X), Length.FromMetres(dto.Y), Length.FromMetres(dto.Z));
        }
    }
}
