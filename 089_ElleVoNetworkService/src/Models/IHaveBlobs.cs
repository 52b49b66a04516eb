/*
 * Marks a type that carries a settable array of IDbBlob attachments.
 */
namespace ElleVo.NetworkService.Models
{
    public interface IHaveBlobs
    {
        IDbBlob[] Blobs { get; set; }
    }
}
