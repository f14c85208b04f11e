/*
 * Prepares contact values for searching and builds clickable links for website and email contacts.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
    public static class ContactHelper
    {
        public static string GetSearchValue(string value)
        {
            if (string.IsNullOrEmpty(value)) {
                return "";
            }
            // Strips dashes, spaces and parentheses so phone-style values match however they were
            // typed; for example, "(12) 34-56" becomes "123456".
            return value.Replace("-", "").Replace(" ", "").Replace("(", "").Replace(")", "");
        }

        public static string GetExternalLinkUrl(IContact contact, string src)
        {
            string result = null;
            if (contact.ContactType == ContactType.Website) {
                result = contact.Value;
                if (!contact.Value.StartsWith("http://") && !contact.Value.StartsWith("https://")) {
                    result = "http://" + result;
                }
                // Website links are wrapped in a redirect URL chosen by UrlDestType, with both
                // parts escaped by Uri.EscapeDataString. Any other UrlDestType keeps the direct
                // link.
                if (contact.UrlDestType == UrlDestType.Internet || contact.UrlDestType == UrlDestType.InternetAndLocal) {
                    result = string.Format("http://links.example/extlink.php?url={0}&src={1}",
                                           Uri.EscapeDataString(src), Uri.EscapeDataString(result));
                } else if (contact.UrlDestType == UrlDestType.LocalNet) {
                    result = string.Format("http://lan-links.example/extlink.php?url={0}&src={1}",
                                           Uri.EscapeDataString(src), Uri.EscapeDataString(result));
                }
            } else if (contact.ContactType == ContactType.Email) {
                result = "mailto:" + contact.Value;
            }

            // Contact types other than website and email give null.
            return result;
        }
    }
}
