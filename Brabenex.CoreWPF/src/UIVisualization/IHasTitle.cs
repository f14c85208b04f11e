/*
 * Supplies the text shown as a dialog window's title.
 */
namespace Brabenex.UIVisualization
{
    public interface IHasTitle
    {
        string DisplayName { get; }
    }
}
