/*
 * Holds a sorted list of contacts for a company, office or activity and controls whether its
 * phones start hidden. It offers a shortened first phone and a command that reveals the phones and
 * reports the reveal by message. Links open through Process.Start, after a website gets a scheme
 * and passes through a message that may rewrite the URL; an e-mail click is reported by message
 * before its mailto link opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Data.Entities;
using Brabenex.Model;
using Brabenex.ViewModel.Messages;
using System.Diagnostics;

namespace Brabenex.ViewModel
{
    public class ContactsViewModel : ViewModelBase
    {
        public ContactsViewModel(object parent, IEnumerable<IContact> contacts, bool hidePhones)
        {
            this.Parent = parent;
            // OrderBy is deferred, so the sort runs again on every enumeration of Contacts.
            this.Contacts = contacts.OrderBy(x => x.ContactType).ThenBy(x => x.Value);
            this.ArePhonesHidden = hidePhones;
            // Hiding is dropped when there is no Phone or SecondaryPhone contact, so there is
            // nothing to reveal.
            if (!this.Contacts.Any(c => c.ContactType == ContactType.Phone || c.ContactType == ContactType.SecondaryPhone))
                this.ArePhonesHidden = false;

            // There is no can-execute check, so each invocation sends the reveal message again.
            this.ShowPhonesCommand = new RelayCommand(() =>
            { 
                this.ArePhonesHidden = false;
                this.RaisePropertyChanged(() => this.ArePhonesHidden);
                this.HandleShowPhonesEvent();
            });

            this.NavigateContactHyperlinkCommand = new RelayCommand<IContact>(NavigateContactHyperlink);
        }

        private void HandleShowPhonesEvent()
        {
            // The ids come from the parent's type. A company gives its own id, and an office gives
            // its company's id plus its own. An activity gives only its id, sent as ObjectId with
            // IsCompany false. Any other parent leaves all three ids zero.
            int companyId = this.Parent is ICompany ? ((ICompany)this.Parent).CompanyId : this.Parent is ICompanyOffice ? ((ICompanyOffice)this.Parent).Company.CompanyId : 0;
            int companyOfficeId = this.Parent is ICompanyOffice ? ((ICompanyOffice)this.Parent).CompanyOfficeId : 0;
            int activityId = this.Parent is IActivity ? ((IActivity)this.Parent).ActivityId : 0;
            base.MessengerInstance.Send(new HiddenContactsAreShownMessage { IsCompany = companyId != 0, ObjectId = companyId != 0 ? companyId : activityId, CompanyOfficeId = companyOfficeId });
        }

        private void NavigateContactHyperlink(IContact contact)
        {
            string url = contact.Value;
            if (contact.ContactType == ContactType.Website)
            {
                if (!contact.Value.StartsWith("http://") && !contact.Value.StartsWith("https://"))
                    url = "http://" + url;
                var msg = new WrapExternalUrlMessage { Url = url, UrlDestType = contact.UrlDestType, Src = Parent is ICompany || Parent is ICompanyOffice ? "company_details" : "activity_details" };
                base.MessengerInstance.Send(msg);
                url = msg.Url;
            }
            if (contact.ContactType == ContactType.Email)
            {
                // The message carries the raw address without the mailto: prefix.
                url = "mailto:" + url;
                base.MessengerInstance.Send(new EmailClickedMessage 
                { 
                    Email = contact.Value, 
                    ActivityId = this.Parent is IActivity ? new int?(((IActivity)this.Parent).ActivityId) : null, 
                    CompanyId = this.Parent is ICompany ? new int?(((ICompany)this.Parent).CompanyId) :
                                this.Parent is ICompanyOffice ? new int?(((ICompanyOffice)this.Parent).Company.CompanyId) : (int?)null
                });
            }
            Process.Start(new ProcessStartInfo(url));
        }
        
        public string ShowPhonesCommandCaption
        {
            get
            {
                int phonesCount = this.Contacts.Count(c => c.ContactType == ContactType.Phone || c.ContactType == ContactType.SecondaryPhone);
                if (phonesCount > 1)
                    return "Показать телефоны";
                else
                    return "Показать телефон";
            }
        }

        public object Parent { get; private set; }
        public IContact FirstPhone
        {
            get
            {
                return this.Contacts.Where(c => c.ContactType == ContactType.Phone || c.ContactType == ContactType.SecondaryPhone).FirstOrDefault();
            }
        }

        /// <summary>
        /// Cuts the first phone just after its fourth digit. For 12-34-56 the loop stops at index 4
        /// and returns 12-34... With fewer than four digits the whole value is kept before the
        /// dots, and an empty value gives only the dots.
        /// </summary>
        public string FirstPhonePart
        {
            get
            {
                var phone = this.Contacts.Where(c => c.ContactType == ContactType.Phone || c.ContactType == ContactType.SecondaryPhone).FirstOrDefault();
                if (phone != null)
                {
                    int totalLength = phone.Value.Length;
                    int pos = -1;
                    int digitsCount = 4;
                    while (digitsCount > 0 && pos < totalLength - 1)
                    {
                        pos++;
                        if (Char.IsDigit(phone.Value[pos]))
                            --digitsCount;
                    }
                    return phone.Value.Substring(0, pos + 1) + "...";
                }
                else
                    return null;
            }
        }

        public IEnumerable<IContact> Contacts { get; private set; }
        /// <summary>
        /// Starts as hidePhones and is only ever set back to false.
        /// </summary>
        public bool ArePhonesHidden { get; private set; }

        public RelayCommand ShowPhonesCommand { get; private set; }
        public RelayCommand<IContact> NavigateContactHyperlinkCommand { get; private set; }
    }
}
