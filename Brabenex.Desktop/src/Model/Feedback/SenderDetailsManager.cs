/*
 * Holds the sender's email, phone and details in memory, loads them from IContactSettings at
 * construction, and writes them back on Save. IsSaved tracks whether the settings are believed to
 * hold stored values.
 */
using System;

using Brabenex.Desktop.Model;

namespace Brabenex.Model.Feedback
{
    internal class SenderDetailsManager : ISenderDetailsManager
    {
        private IContactSettings settings;

        public string Email { get; set; }
        public string Phone { get; set; }
        public string Details { get; set; }
        public bool IsSaved { get; private set; }

        public SenderDetailsManager(IContactSettings settings)
        {
            this.settings = settings;
            Email = settings.SenderEmail;
            Phone = settings.SenderPhone;
            Details = settings.SenderDetails;
            // Any one non-empty field counts as saved. For example, a stored phone number with an
            // empty email and empty details gives IsSaved true.
            if (!String.IsNullOrEmpty(Email) || !String.IsNullOrEmpty(Phone) || !String.IsNullOrEmpty(Details))
                IsSaved = true;
        }

        public void Save()
        {
            settings.SenderDetails = Details;
            settings.SenderEmail = Email;
            settings.SenderPhone = Phone;
            IsSaved = true;
        }

        /// <summary>
        /// Always clears the stored settings. The in-memory values are kept unless wipeFromMemory
        /// is true, so they can still be shown or saved again later.
        /// </summary>
        public void Delete(bool wipeFromMemory = false)
        {
            settings.SenderDetails = null;
            settings.SenderEmail = null;
            settings.SenderPhone = null;
            IsSaved = false;
            if (wipeFromMemory)
            {
                Email = null;
                Phone = null;
                Details = null;
            }
        }
    }
}
