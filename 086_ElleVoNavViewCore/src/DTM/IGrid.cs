/*
 * Read-only regular grid: cell counts, cell sizes, minimum X and Y, a value indexer by cell
 * indices, and memory use.
 */
namespace ElleVo.NavViewCore.DTM {
    public interface IGrid {
        int CellCountX { get; }
        int CellCountY { get; }
        double MinX { get; }
        double MinY { get; }
        double CellSizeX { get; }
        double CellSizeY { get; }
        double this[int xIndex, int yIndex] { get; }

        long GetMemoryUsed();
    }
}
