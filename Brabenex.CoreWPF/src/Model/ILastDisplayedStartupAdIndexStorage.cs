/*
 * Contract for reading and storing the index of the startup ad shown last.
 */
namespace Brabenex.Model
{
    public interface ILastDisplayedStartupAdIndexStorage
    {
        int GetLastIndex();
        void SetLastIndex(int newIndex);
    }
}
