/*
 * Renders one tile to a file, or a range of zoom levels into a directory.
 */
namespace Brabenex.View.Map.Rendering
{
    public interface ITileRenderer
    {
        void RenderTile(int zoom, int x, int y, string outputFilename);
        void RenderTiles(string outputDir, int minz, int maxz, bool rewrite);
    }
}
