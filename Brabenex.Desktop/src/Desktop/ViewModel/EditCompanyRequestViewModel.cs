namespace Brabenex.Desktop.ViewModel
{
    using System.Linq;
    using Brabenex.Model;
    using Brabenex.Model.Data.Entities;
    using Brabenex.Model.Feedback;
    using System.Collections.ObjectModel;
    using System.Text;
    using UIVisualization;
    using Brabenex.ViewModel;
    using Brabenex.Model.Data.Repositories;
    using GalaSoft.MvvmLight.Command;
    using System.Collections.Generic;
    using Desktop.Model;
    using System;

    /// <summary>
    /// The Closed event tells the dialog host to close, OnDialogClosing lets the form veto a close,
    /// and Activated is raised on request through Activate.
    /// </summary>
    internal class EditCompanyRequestViewModel : ValidateableViewModel, INotifyClose, IClosingAware, INotifyActivate
    {
        /// <summary>
        /// Null in add mode; every edit-mode branch reads CompanyId from it.
        /// </summary>
        private ICompany company;
        private IFeedbackUIManager feedbackUIManager;
        private IDialogService dialogService;
        private ISenderDetailsManager senderDetailsManager;
        private IStatPackStorage statStorage;

        /// <summary>
        /// Fixed in the constructor from whether a company was given.
        /// </summary>
        public bool IsAddMode { get; private set; }

        /// <summary>
        /// Snapshots taken after the fields are filled from the company. In add mode they stay
        /// empty, like the fields, so only a filled field counts as changed.
        /// </summary>
        private string oldCompanyName = "";
        private string oldActivityDetails = "";
        private string oldContacts = "";
        private string oldCompanyDetails = "";
        
        /// <summary>
        /// Plain string inequality, so any difference counts as a change. Example: the snapshot
        /// "Alpha" against "Alpha " reports CompanyNameChanged as true.
        /// </summary>
        public bool CompanyNameChanged
        {
            get { return oldCompanyName != companyName; }
        }

        public bool ActivityDetailsChanged
        {
            get { return oldActivityDetails != activityDetails; }
        }

        public bool ContactsChanged
        {
            get { return oldContacts != contacts; }
        }

        public bool CompanyDetailsChanged
        {
            get { return oldCompanyDetails != companyDetails; }
        }

        private string companyName = "";
        public string CompanyName 
        { 
            get
            {
                return companyName;
            }
            set
            {
                // The matching Changed flag is raised too, so bindings that show per-field change
                // markers stay current.
                companyName = value;
                RaisePropertyChanged(() => CompanyName);
                RaisePropertyChanged(() => CompanyNameChanged);
            }
        }

        private string activityDetails = "";
        public string ActivityDetails 
        { 
            get
            {
                return activityDetails;
            }
            set
            {
                activityDetails = value;
                RaisePropertyChanged(() => ActivityDetails);
                RaisePropertyChanged(() => ActivityDetailsChanged);
            }
        }

        private string contacts = "";
        public string Contacts
        { 
            get
            {
                return contacts;
            }
            set
            {
                contacts = value;
                RaisePropertyChanged(() => Contacts);
                RaisePropertyChanged(() => ContactsChanged);
            }
        }

        private string companyDetails = "";
        public string CompanyDetails
        { 
            get
            {
                return companyDetails;
            }
            set
            {
                companyDetails = value;
                RaisePropertyChanged(() => CompanyDetails);
                RaisePropertyChanged(() => CompanyDetailsChanged);
            }
        }

        public ObservableCollection<EditCompanyRequestOfficeDetailsViewModel> OfficesDetails { get; private set; }

        /// <summary>
        /// Holds only offices that existed on the company. A new office that is removed is just
        /// dropped from OfficesDetails.
        /// </summary>
        private List<ICompanyOffice> removedOffices = new List<ICompanyOffice>();

        private bool OfficesDetailsChanged
        {
            get
            {
                // True when any child reports edits or any existing office was removed, so
                // deleting an office alone is enough to send.
                return OfficesDetails.Any(o => o.HasChanges) || removedOffices.Any();
            }
        }

        private bool HasChanges
        {
            get
            {
                // Sender fields are not included, so filling in only contact details about the
                // sender does not count as a change.
                return CompanyNameChanged
                    || ActivityDetailsChanged
                    || ContactsChanged
                    || CompanyDetailsChanged
                    || OfficesDetailsChanged
                ;
            }
        }

        public string SenderPhone { get; set; }
        public string SenderEmail { get; set; }
        public string SenderDetails { get; set; }
        public bool SenderSaveLocally { get; set; }

        public RelayCommand SendRequestCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand AddOfficeDetailsCommand { get; private set; }
        public RelayCommand<EditCompanyRequestOfficeDetailsViewModel> EditOfficeDetailsCommand { get; private set; }
        public RelayCommand<EditCompanyRequestOfficeDetailsViewModel> RemoveOfficeDetailsCommand { get; private set; }

        public EditCompanyRequestViewModel(
            ICompany company,
            IFeedbackUIManager feedbackUIManager,
            IDialogService dialogService,
            ISenderDetailsManager senderDetailsManager,
            IStatPackStorage statStorage
        )
        {
            this.company = company;
            this.feedbackUIManager = feedbackUIManager;
            this.dialogService = dialogService;
            this.senderDetailsManager = senderDetailsManager;
            this.statStorage = statStorage;
            // The sender fields start from the values the manager holds, so the user's earlier
            // details appear pre-filled.
            this.SenderPhone = senderDetailsManager.Phone;
            this.SenderEmail = senderDetailsManager.Email;
            this.SenderDetails = senderDetailsManager.Details;
            this.SenderSaveLocally = senderDetailsManager.IsSaved;

            OfficesDetails = new ObservableCollection<EditCompanyRequestOfficeDetailsViewModel>();

            IsAddMode = company == null;
            if (company != null)
            {
                // Backing fields are set directly: no notifications are needed before the view
                // binds, and the snapshots are taken below.
                companyName = company.Name;

                // The activity text starts with a label followed by the leaf names of all the
                // company's rubrics, joined with ", ".
                activityDetails = "Рубрики: " + string.Join(", ", company.CompanyRubrics.Select(cr => cr.Rubric.LeafName).ToArray());

                // Email contacts are left out. Every other contact becomes one line: the type's
                // display name from EnumValuesRepository, a colon and the value, plus " - " and
                // the description only when one is set.
                contacts = string.Join("\n", company.Contacts.Where(c => c.ContactType != ContactType.Email).Select(c => EnumValuesRepository.ContactTypes[c.ContactType] + ": " + c.Value + (string.IsNullOrEmpty(c.Description) ? "" : " - " + c.Description)).ToArray());

                // The keywords line is added only when there are keywords, so a company without
                // them leaves no empty label.
                if(!string.IsNullOrEmpty(company.Keywords))
                {
                    activityDetails += "\nКлючевые слова: " + company.Keywords;
                }

                foreach (ICompanyOffice office in company.Offices)
                {
                    // Each existing office gets its own child view model, created with this form
                    // as its parent.
                    var officeDetails = ViewModelLocator.NewEditCompanyRequestOfficeDetails(this, office);
                    OfficesDetails.Add(officeDetails);
                }

                // Snapshots are taken after all filling, so an untouched form reports no changes.
                // companyDetails is never filled from the company, so both it and its snapshot
                // stay empty.
                oldCompanyName = companyName;
                oldActivityDetails = activityDetails;
                oldContacts = contacts;
                oldCompanyDetails = companyDetails;
            }

            SendRequestCommand = new RelayCommand(HandleSendRequest);
            // Cancel closes with false. Because that is a real result, OnDialogClosing lets it
            // through without asking to send.
            CancelCommand = new RelayCommand(() => RaiseClose(false));
            // Passing null makes HandleEditItem create a fresh office item.
            AddOfficeDetailsCommand = new RelayCommand(() => HandleEditItem(null));
            EditOfficeDetailsCommand = new RelayCommand<EditCompanyRequestOfficeDetailsViewModel>(HandleEditItem);
            RemoveOfficeDetailsCommand = new RelayCommand<EditCompanyRequestOfficeDetailsViewModel>(HandleRemoveOfficeDetails);

            // The rule fails when the name is null or empty; a name of only spaces passes it.
            AddValidationRule("CompanyName", () => string.IsNullOrEmpty(CompanyName), "Введите название организации");
        }

        private void HandleRemoveOfficeDetails(EditCompanyRequestOfficeDetailsViewModel officeDetails)
        {
            // The flag stays set only while the confirmation box is open, so the item can be shown
            // as marked for deletion. The finally block clears it even if the dialog throws.
            officeDetails.IsToBeDeleted = true;
            try
            {
                if (dialogService.ShowConfirmBox("Удалить информацию об адресе (офисе)?"))
                {
                    OfficesDetails.Remove(officeDetails);
                    if (officeDetails == AutoGeneratedOffice)
                    {
                        AutoGeneratedOffice = null;
                    }
                    // New offices never existed on the company, so they are not reported as
                    // removed.
                    if (!officeDetails.IsNew)
                    {
                        removedOffices.Add(officeDetails.Office);
                    }
                }
            }
            finally
            {
                officeDetails.IsToBeDeleted = false;
            }
        }

        private void HandleEditItem(EditCompanyRequestOfficeDetailsViewModel officeDetails)
        {
            if (officeDetails == AutoGeneratedOffice)
            {
                AutoGeneratedOffice = null;
            }
            var isNew = officeDetails == null; 
            if (isNew)
            {
                officeDetails = ViewModelLocator.NewEditCompanyRequestOfficeDetails(this, null);
            }
            // The dialog is shown with this form as owner. A new item is kept only when the dialog
            // returns true. For an existing item, the result is not used here.
            var dialogResult = dialogService.ShowDialog(officeDetails, this);
            if (dialogResult.HasValue && dialogResult.Value && isNew)
            {
                OfficesDetails.Add(officeDetails);
            }
        }

        private bool HasValue(string value)
        {
            // Null gives false, and so does a whitespace-only string: for example, "  " trims to
            // "".
            if(value == null)
                return false;
            return value.Trim() != "";
        }

        private FeedbackRequestData GetRequestData()
        {
            // Sections follow a fixed order: name or id header, activity, offices, company
            // contacts, additional details, then sender.
            var details = new StringBuilder();
            if (IsAddMode)
            {
                details.Append("Название организации:" + CompanyName + "\n\n");
            }
            else
            {
                details.Append("Код организации: " + company.CompanyId + "\n");
                // In edit mode a renamed company shows both old and new names; otherwise the
                // current name is written.
                if (CompanyNameChanged)
                {
                    details.Append("Старое название организации: " + oldCompanyName + "\n");
                    details.Append("Новое название организации:  " + companyName + "\n\n");
                }
                else
                {
                    details.Append("Название организации:" + CompanyName + "\n\n");
                }
            }

            // In add mode there is no old text to show, so only a filled value is written.
            if (
                   (ActivityDetailsChanged && !IsAddMode)
                || (!string.IsNullOrEmpty(ActivityDetails) && IsAddMode)
            )
            {
                details.Append("== Информация о деятельности ==\n\n");
                details.Append(ActivityDetails + "\n\n");
            }

            if (OfficesDetailsChanged)
            {
                // Offices are listed only when some office changed or was removed. Inside, only
                // the changed offices appear.
                details.Append("== Адреса (офисы) ==\n\n");
                foreach (var officeDetails in OfficesDetails)
                {
                    if (officeDetails.HasChanges)
                    {
                        if (IsAddMode)
                        {
                            // In add mode every filled field of an office is written, and line
                            // breaks become "; ". For example, "Mon-Fri\nSat" becomes "Mon-Fri;
                            // Sat".
                            details.AppendLine("Адрес: " + officeDetails.Address);
                            if (!string.IsNullOrEmpty(officeDetails.OfficeLocation))
                            {
                                details.AppendLine("Офис: " + officeDetails.OfficeLocation.Replace("\n", "; "));
                            }
                            if (!string.IsNullOrEmpty(officeDetails.ServiceHours))
                            {
                                details.AppendLine("Режим работы: " + officeDetails.ServiceHours.Replace("\n", "; "));
                            }
                            if (!string.IsNullOrEmpty(officeDetails.Phones))
                            {
                                details.AppendLine("Телефоны: " + officeDetails.Phones.Replace("\n", "; "));
                            }
                            if (!string.IsNullOrEmpty(officeDetails.OtherContacts))
                            {
                                details.AppendLine("Другие контакты: " + officeDetails.OtherContacts.Replace("\n", "; "));
                            }
                            if (!string.IsNullOrEmpty(officeDetails.Details))
                            {
                                details.AppendLine("Дополнительно: " + officeDetails.Details.Replace("\n", "; "));
                            }
                        }
                        else
                        {
                            // In edit mode the initial address always names the office. The new
                            // address follows " => " only if it changed, and each other changed
                            // field is written as old => new.
                            details.Append("Адрес: " + officeDetails.InitialAddress);
                            if (officeDetails.AddressChanged)
                            {
                                details.Append(" => " + officeDetails.Address);
                            }
                            details.AppendLine();
                            if (officeDetails.OfficeLocationChanged)
                            {
                                details.AppendLine("Офис: " + officeDetails.InitialOfficeLocation.Replace("\n", "; ") + " => " + officeDetails.OfficeLocation.Replace("\n", "; "));
                            }
                            if (officeDetails.ServiceHoursChanged)
                            {
                                details.AppendLine("Режим работы: " + officeDetails.InitialServiceHours.Replace("\n", "; ") + " => " + officeDetails.ServiceHours.Replace("\n", "; "));
                            }
                            if (officeDetails.PhonesChanged)
                            {
                                details.AppendLine("Телефоны: " + officeDetails.InitialPhones.Replace("\n", "; ") + " => " + officeDetails.Phones.Replace("\n", "; "));
                            }
                            if (officeDetails.OtherContactsChanged)
                            {
                                details.AppendLine("Другие контакты: " + officeDetails.InitialOtherContacts.Replace("\n", "; ") + " => " + officeDetails.OtherContacts.Replace("\n", "; "));
                            }
                            if (officeDetails.DetailsChanged)
                            {
                                details.AppendLine("Дополнительно: " + officeDetails.InitialDetails.Replace("\n", "; ") + " => " + officeDetails.Details.Replace("\n", "; "));
                            }
                        }
                        details.AppendLine();
                    }
                }
                foreach (var removedOffice in removedOffices)
                {
                    // A removed office is named by its address value, or else by its building's
                    // BestDisplayId, then by its name and location when they are set.
                    details.Append("Удален офис: ");

                    if (removedOffice.Address != null)
                    {
                        details.Append(removedOffice.Address.Value);
                    }
                    else if (removedOffice.CertainBuilding != null)
                    {
                        details.Append(removedOffice.CertainBuilding.BestDisplayId);
                    }

                    if (!string.IsNullOrEmpty(removedOffice.Name))
                    {
                        details.Append(" - " + removedOffice.Name);
                    }

                    if (!string.IsNullOrEmpty(removedOffice.OfficeLocation))
                    {
                        details.Append(" - " + removedOffice.OfficeLocation);
                    }
                    
                    details.AppendLine();
                }
                details.AppendLine();
            }

            if (ContactsChanged)
            {
                // In add mode the snapshot is "", so ContactsChanged is already true for any
                // non-empty text. The extra check only skips a value that became null.
                if (IsAddMode && !string.IsNullOrEmpty(Contacts))
                {
                    details.Append("== Контакты уровня организации ==\n\n");
                    details.Append(Contacts + "\n\n");
                }
                else if (!IsAddMode)
                {
                    details.Append("== Контакты уровня организации ==\n\n");
                    // In edit mode the whole old and new contact texts are written in before and
                    // after blocks, not as a line-by-line diff.
                    details.Append("[Было]\n");
                    details.Append(oldContacts + "\n");
                    details.Append("[Стало]\n");
                    details.Append(Contacts + "\n\n");
                }
            }

            if (CompanyDetailsChanged)
            {
                if (IsAddMode && !string.IsNullOrEmpty(CompanyDetails))
                {
                    details.Append("== Дополнительные сведения об организации ==\n\n");
                    details.Append(CompanyDetails + "\n\n");
                }
                else if (!IsAddMode)
                {
                    details.Append("== Дополнительные сведения об организации ==\n\n");
                    details.Append("[Было]\n");
                    details.Append(oldCompanyDetails + "\n");
                    details.Append("[Стало]\n");
                    details.Append(CompanyDetails + "\n\n");
                }
            }

            // The sender section appears only when at least one sender field is non-empty, and it
            // lists only the filled fields.
            if (
                !string.IsNullOrEmpty(SenderDetails) ||
                !string.IsNullOrEmpty(SenderPhone) ||
                !string.IsNullOrEmpty(SenderEmail)
               )
            {
                details.Append("== Информация об отправителе ==\n\n");
                if (!string.IsNullOrEmpty(SenderEmail))
                {
                    details.AppendLine("Email: " + SenderEmail);
                }
                if (!string.IsNullOrEmpty(SenderPhone))
                {
                    details.AppendLine("Телефон: " + SenderPhone);
                }
                if (!string.IsNullOrEmpty(SenderDetails))
                {
                    details.AppendLine("Другая информация: " + SenderDetails);
                }
            }

            if (IsAddMode)
            {
                // An add request carries the entered name. An edit request carries the company id
                // and the snapshot name, so the receiver can tell which company is meant even
                // after a rename.
                return new AddCompanyRequestData
                {
                    UserId = statStorage.UserId,
                    CompanyName = CompanyName,
                    Details = details.ToString(),
                    SenderDetails = SenderDetails,
                    SenderEmail = SenderEmail,
                    SenderPhone = SenderPhone,
                };
            }
            else
            {
                return new EditCompanyRequestData
                {
                    UserId = statStorage.UserId,
                    CompanyId = company.CompanyId,
                    Details = details.ToString(),
                    OldCompanyName = oldCompanyName,
                    SenderDetails = SenderDetails,
                    SenderEmail = SenderEmail,
                    SenderPhone = SenderPhone,
                };
            }
        }

        private bool SendRequest()
        {
            if (!HasChanges)
            {
                if (IsAddMode)
                {
                    dialogService.ShowExclamationBox("Введите информацию о новой организации");
                }
                else
                {
                    dialogService.ShowExclamationBox("Внесите изменения в данные, которые, по-вашему, содержат ошибки или неактуальны");
                }
                
                return false;
            }
            
            if (AutoGeneratedOffice != null)
            {
                var officeDetails = AutoGeneratedOffice;
                // The office is cleared before the editor opens, so a second send attempt goes
                // ahead even if the user cancels the editor.
                AutoGeneratedOffice = null;
                dialogService.ShowExclamationBox("Пожалуйста, введите известную вам информацию об офисе (филиале)");
                HandleEditItem(officeDetails);
                return false;
            }

            if (HasErrors)
            {
                // All validation messages are shown together, one per line.
                var errors = string.Join("\n", Errors.ToArray());
                dialogService.ShowExclamationBox(errors);
                return false;
            }

            var requestData = GetRequestData();
            // The progress form performs the send and reports success as a bool.
            var result = feedbackUIManager.ShowSendRequestProgressForm(requestData);
            if (result)
            {
                // Sender details are stored in the manager only after a successful send. They are
                // then saved when the user chose to keep them, and deleted otherwise.
                senderDetailsManager.Phone = SenderPhone;
                senderDetailsManager.Email = SenderEmail;
                senderDetailsManager.Details = SenderDetails;
                if (SenderSaveLocally)
                {
                    senderDetailsManager.Save();
                }
                else
                {
                    senderDetailsManager.Delete(false);
                }
            }
            return result;
        }

        private void HandleSendRequest()
        {
            if (SendRequest())
            {
                // The form closes with true only after a successful send; on failure it stays open
                // with the entered data.
                RaiseClose(true);
            }
                
        }

        public event EventHandler<CloseDialogEventArgs> Closed;

        private void RaiseClose(bool? dialogResult)
        {
            // With no subscriber, closing is a no-op.
            if (Closed != null)
            {
                Closed(this, new CloseDialogEventArgs(dialogResult));
            }
        }

        /// <summary>
        /// Returns whether the dialog may close. Any real result, such as Cancel's false, closes at
        /// once. With no result and pending changes, the user is asked: Yes sends and closes only
        /// if sending succeeded, No closes and discards the changes, and Cancel keeps the form
        /// open.
        /// </summary>
        public bool OnDialogClosing(bool? dialogResult)
        {
            if (!dialogResult.HasValue && HasChanges)
            {
                var title = IsAddMode ?
                    "Отправить внесенную информацию?" :
                    "Отправить внесенные изменения?";
                var message = IsAddMode ?
                    "Добавление информации об организации" :
                    "Изменение информации об организации";
                var cmDialogResult = dialogService.ShowYesNoCancelMsgBox(title, message);
                if (cmDialogResult == MsgBoxResult.Yes)
                {
                    return SendRequest();
                }
                else
                {
                    return cmDialogResult == MsgBoxResult.No;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Set from outside through the public setter. It is cleared when that office is opened for
        /// editing, removed, or prompted for by SendRequest.
        /// </summary>
        public EditCompanyRequestOfficeDetailsViewModel AutoGeneratedOffice { get; set; }

        public event EventHandler Activated;

        public void Activate()
        {
            // Activated is raised only when there are subscribers.
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }
    }
}
