/*
 * Framework-neutral message box outcome; None covers any result that is not mapped.
 */
namespace Brabenex.UIVisualization
{
    public enum MsgBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}
