// Stand-in for com.softwarekey (SoftwareKey licence client): the author's encryption key envelope; this stand-in keeps and uses nothing of it.
namespace com.softwarekey.Client.Utils
{
    /// <summary>
    /// Built from the author's envelope key and envelope. The stand-in encrypts, decrypts and
    /// verifies nothing, so it does not keep them.
    /// </summary>
    public class AuthorEncryptionKey
    {
        public AuthorEncryptionKey(string envelopeKey, string envelope)
        {
        }
    }
}
