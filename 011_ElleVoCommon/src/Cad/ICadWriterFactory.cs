/*
 * Describes one CAD output format by name, description and extension, and creates a writer for a
 * given file.
 */
namespace ElleVo.Common.Cad
{
    public interface ICadWriterFactory
    {
        string Name { get; }
        string Description { get; }
        string Extension { get; }
        ICadWriter CreateWriter(string fileName);
    }
}
