using ElleVo.UsblCal.Models;

namespace ElleVo.RemoteControl.GrpcUsbl
{
    /// <summary>
    /// The conversions that UsblCal/RemoteControl/Extensions relies on: the message carries the option's number. An absent
    /// message reads as the option numbered 0 (PrimaryOnly), as an unset field of the message would.
    /// </summary>
    public sealed partial class UsblCalDataCollectionOptionDto
    {
        public static implicit operator UsblCalDataCollectionOption(UsblCalDataCollectionOptionDto dto)
        {
            return (UsblCalDataCollectionOption)(dto?.Option ?? 0);
        }

        public static implicit operator UsblCalDataCollectionOptionDto(UsblCalDataCollectionOption option)
        {
            return new UsblCalDataCollectionOptionDto { Option = (int)option };
        }
    }
}
