/*
 * Hooks a view model can implement to veto or observe the closing of its dialog window.
 */
namespace Brabenex.UIVisualization
{
    public interface IClosedAware
    {
        void OnDialogClosed(bool? dialogResult);
    }

    public interface IClosingAware
    {
        bool OnDialogClosing(bool? dialogResult);
    }
}
