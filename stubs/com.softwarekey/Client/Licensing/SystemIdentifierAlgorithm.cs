// Stand-in for com.softwarekey (SoftwareKey licence client): a way of computing machine identifiers, handed to a network session.
namespace com.softwarekey.Client.Licensing
{
    /// <summary>
    /// Computes identifiers of this machine. The stand-in's network session computes none, so it
    /// never runs an algorithm.
    /// </summary>
    public abstract class SystemIdentifierAlgorithm
    {
    }
}
