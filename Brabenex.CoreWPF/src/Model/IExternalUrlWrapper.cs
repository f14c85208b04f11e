/*
 * Contract for wrapping an external link, given its destination kind and source tag.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model
{
    public interface IExternalUrlWrapper
    {
        string WrapExternalUrl(string url, UrlDestType destType, string src);
    }
}
