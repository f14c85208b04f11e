using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using System.Drawing;


namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// scale defaults to 1. QueryMapObject returns null when nothing is found at location,
    /// excluding ignoreObject.
    /// </summary>
    public interface IMapRenderer
    {
		void Render(Graphics gr, Viewport viewPort, RenderState state, float scale = 1f);

        /// <summary>
        /// Searches for map object (road or building) containing point in specified location.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="renderState"></param>
        /// <param name="viewPort"></param>
        /// <param name="ignoreObject">if not null, specified map object will be ignored during search</param>
        /// <returns>found map object or null</returns>
        IMapObject QueryMapObject(Brabenex.Geom.Point location, RenderState renderState, Viewport viewPort,
                                  IMapObject ignoreObject = null);
    }
}
