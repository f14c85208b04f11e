/*
 * Turns an external link into a link through a redirect page, with the target and its source both
 * percent-encoded as query values. Any failure along the way yields null instead of an exception.
 */
using System;
using Brabenex.Model.Data.Entities;

namespace Brabenex.Model
{
    public class ExternalUrlWrapper : IExternalUrlWrapper
    {
        /// <summary>
        /// Обертывает внешние урлы в проверочный сервис, так чтобы было видно куда идет переход
        /// </summary>
        public string WrapExternalUrl(string url, UrlDestType destType, string src)
        {
            try
            {
                // A string with no scheme is read by UriBuilder as http. Null or malformed input
                // throws here and ends in the catch.
                var uriBuilder = new UriBuilder(url);

                // Обрабатывает домены кириллицы и переводит в Punycode
                var idn = new System.Globalization.IdnMapping();
                uriBuilder.Host = idn.GetAscii(uriBuilder.Host);

                // Escapes the whole address so it fits inside one query value; for example
                // "a=1&b=2" becomes "a%3D1%26b%3D2".
                url = Uri.EscapeDataString(uriBuilder.Uri.ToString());

                if (destType == UrlDestType.Internet || destType == UrlDestType.InternetAndLocal)
                {
                    url = string.Format("http://redirect.example/extlink.php?url={0}&src={1}", url, Uri.EscapeDataString(src));
                }
                else if (destType == UrlDestType.Ad)
                {
                    url = string.Format("http://ads-redirect.example/extlink.php?url={0}&src={1}", url, Uri.EscapeDataString(src));
                }

                return url;
            }

            catch (Exception)
            {
                return null;
            }            
        }
    }
}
