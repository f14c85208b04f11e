/*
 * Empty class with no data; only the type itself conveys meaning.
 */
namespace Brabenex.ViewModel.Messages
{
    public class MapAdSlidesChangedMessage
    {
    }
}
