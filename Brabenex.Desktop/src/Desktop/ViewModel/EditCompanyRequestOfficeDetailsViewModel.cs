/*
 * Backs a dialog that edits one office's free-text details (address, location, service hours,
 * phones, other contacts, details) for a company request. The constructor fills the text from an
 * existing office, or leaves it empty when none is given. It records that text twice: Initial*
 * values drive the per-field "changed" flags, and old* values act as a rollback point. Submit
 * validates and moves the rollback point to the current text. A close with a null or false result
 * restores the fields from that point, and a close with no result while edits are unsaved first
 * asks whether to save them.
 */
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Data.Repositories;
using Brabenex.UIVisualization;
using Brabenex.ViewModel;

namespace Brabenex.Desktop.ViewModel
{
    internal class EditCompanyRequestOfficeDetailsViewModel : ValidateableViewModel, INotifyClose, IClosedAware, IClosingAware
    {
        private IDialogService dialogService;

        /// <summary>
        /// Kept apart from the text fields: it is not compared in HasChanges or HasUnsavedChanges
        /// and is not restored when the dialog is cancelled.
        /// </summary>
        public bool IsToBeDeleted
        {
            get { return isToBeDeleted; }

            set
            {
                isToBeDeleted = value;
                RaisePropertyChanged(() => IsToBeDeleted);
            }
        }

        /// <summary>
        /// True only when the view model was built without an office, and cleared by the first
        /// successful Submit, so SubmitButtonText switches from the add label to the save label
        /// afterwards.
        /// </summary>
        public bool IsAddMode { get; private set; }

        public object Parent { get; private set; }

        public ICompanyOffice Office { get; private set; }

        private string address = "";
        /// <summary>
        /// The Initial* values are set once in the constructor and never updated, so the *Changed
        /// flags keep comparing against the text as it was when the dialog opened, even after
        /// Submit.
        /// </summary>
        public string InitialAddress { get; private set; }
        /// <summary>
        /// The old* values are the rollback point: Submit moves them to the current text, and
        /// OnDialogClosed copies them back on cancel.
        /// </summary>
        private string oldAddress;

        private string officeLocation = "";
        public string InitialOfficeLocation { get; private set; }
        private string oldOfficeLocation;

        private string serviceHours = "";
        public string InitialServiceHours { get; private set; }
        private string oldServiceHours;

        private string phones = "";
        public string InitialPhones { get; private set; }
        private string oldPhones;

        private string otherContacts = "";
        public string InitialOtherContacts { get; private set; }
        private string oldOtherContacts;

        private string details = "";
        public string InitialDetails { get; private set; }
        private string oldDetails;

        private bool isToBeDeleted;

        /// <summary>
        /// Follows Office, which is assigned only in the constructor, so unlike IsAddMode it stays
        /// true after a successful Submit.
        /// </summary>
        public bool IsNew { get { return Office == null; } }

        /// <summary>
        /// Each text setter also notifies its *Changed flag and HasChanges, because those are
        /// computed with no backing field and bound views would otherwise keep showing stale
        /// values.
        /// </summary>
        public string Address
        {
            get { return address; }

            set
            {
                address = value;
                RaisePropertyChanged(() => Address);
                RaisePropertyChanged(() => AddressChanged);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public string OfficeLocation
        {
            get { return officeLocation; }

            set
            {
                officeLocation = value;
                RaisePropertyChanged(() => OfficeLocation);
                RaisePropertyChanged(() => OfficeLocationChanged);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public string ServiceHours
        {
            get { return serviceHours; }

            set
            {
                serviceHours = value;
                RaisePropertyChanged(() => ServiceHours);
                RaisePropertyChanged(() => ServiceHoursChanged);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public string Phones
        {
            get { return phones; }

            set
            {
                phones = value;
                RaisePropertyChanged(() => Phones);
                RaisePropertyChanged(() => PhonesChanged);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public string OtherContacts
        {
            get { return otherContacts; }

            set
            {
                otherContacts = value;
                RaisePropertyChanged(() => OtherContacts);
                RaisePropertyChanged(() => OtherContactsChanged);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public string Details
        {
            get { return details; }

            set
            {
                details = value;
                RaisePropertyChanged(() => Details);
                RaisePropertyChanged(() => DetailsChanged);
                RaisePropertyChanged(() => HasChanges);
            }
        }

        /// <summary>
        /// Compares strings by value, so null and "" differ: a field loaded as null that is typed
        /// into and then cleared ends as "" and still counts as changed.
        /// </summary>
        public bool AddressChanged { get { return InitialAddress != Address; } }

        public bool OfficeLocationChanged { get { return InitialOfficeLocation != OfficeLocation; } }

        public bool ServiceHoursChanged { get { return InitialServiceHours != ServiceHours; } }

        public bool PhonesChanged { get { return InitialPhones != Phones; } }

        public bool OtherContactsChanged { get { return InitialOtherContacts != OtherContacts; } }

        public bool DetailsChanged { get { return InitialDetails != Details; } }

        /// <summary>
        /// Measured against the opening text, whereas the private HasUnsavedChanges is measured
        /// against the last submit.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return AddressChanged || OfficeLocationChanged || ServiceHoursChanged || PhonesChanged ||
                       OtherContactsChanged || DetailsChanged;
            }
        }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand SubmitCommand { get; private set; }

        public EditCompanyRequestOfficeDetailsViewModel(object parent, ICompanyOffice office, IDialogService dialogService)
        {
            this.dialogService = dialogService;
            Parent = parent;
            Office = office;
            IsAddMode = (office == null);

            if (office != null)
            {
                // Falls back to the building's display id when the office has no address of its
                // own.
                address = office.Address != null ? office.Address.Value : office.CertainBuilding.BestDisplayId;
                officeLocation = office.Name;
                // The separator is added only when both parts are non-empty: Name "Head office"
                // with OfficeLocation "floor 2" gives "Head office - floor 2", while an empty Name
                // gives just "floor 2".
                if (!string.IsNullOrEmpty(officeLocation) && !string.IsNullOrEmpty(office.OfficeLocation))
                {
                    officeLocation += " - ";
                }

                officeLocation += office.OfficeLocation;
                serviceHours = office.ServiceHours;
                // One phone per line as "value - description", with the description part dropped
                // when empty, e.g. "123" with "reception" gives "123 - reception".
                phones = string.Join(
                    "\n",
                    (from c in office.Contacts where c.ContactType == ContactType.Phone select c.Value + (string.IsNullOrEmpty(c.Description) ? "" : (" - " + c.Description))).ToArray());
                // All non-phone contacts, one per line, each prefixed with the display name that
                // EnumValuesRepository.ContactTypes holds for its contact type.
                otherContacts = string.Join(
                    "\n",
                    (from c in office.Contacts where c.ContactType != ContactType.Phone select EnumValuesRepository.ContactTypes[c.ContactType] + ": " + c.Value + (string.IsNullOrEmpty(c.Description) ? "" : (" - " + c.Description))).ToArray());
            }

            // Both snapshots start from the same loaded text, so a freshly opened dialog reports
            // no changes and nothing unsaved.
            InitialAddress = oldAddress = address;
            InitialOfficeLocation = oldOfficeLocation = officeLocation;
            InitialServiceHours = oldServiceHours = serviceHours;
            InitialPhones = oldPhones = phones;
            InitialOtherContacts = oldOtherContacts = otherContacts;
            InitialDetails = oldDetails = details;

            CancelCommand = new RelayCommand(HandleCancel);
            SubmitCommand = new RelayCommand(HandleSubmit);

            // The predicate is true when the address is empty, which makes this rule fail; Submit
            // shows its message and refuses to proceed.
            AddValidationRule(
                "Address",
                () => string.IsNullOrEmpty(Address),
                "Введите адрес или месторасположение офиса");
        }

        /// <summary>
        /// Closing with false makes OnDialogClosed roll back, and OnDialogClosing lets it through
        /// without asking, since the result has a value.
        /// </summary>
        private void HandleCancel()
        {
            RaiseClose(false);
        }

        /// <summary>
        /// Null or false restores the fields from the rollback point; true keeps the edits. The
        /// backing fields are written directly, bypassing the setters' notifications, so Update
        /// refreshes every binding afterwards.
        /// </summary>
        public void OnDialogClosed(bool? dialogResult)
        {
            if (dialogResult == null || dialogResult == false)
            {
                address = oldAddress;
                officeLocation = oldOfficeLocation;
                serviceHours = oldServiceHours;
                phones = oldPhones;
                otherContacts = oldOtherContacts;
                details = oldDetails;

                Update();
            }
        }

        /// <summary>
        /// Shows only the first validation error. On success it moves the rollback point to the
        /// current text, so a later cancel reverts only edits made after this call. It returns the
        /// outcome for HandleSubmit and OnDialogClosing.
        /// </summary>
        public bool Submit()
        {
            var error = Errors.FirstOrDefault();

            if (error != null)
            {
                dialogService.ShowExclamationBox(error);
                return false;
            }

            IsAddMode = false;
            oldAddress = address;
            oldOfficeLocation = officeLocation;
            oldServiceHours = serviceHours;
            oldPhones = phones;
            oldOtherContacts = otherContacts;
            oldDetails = details;

            return true;
        }

        private void HandleSubmit()
        {
            if (Submit())
            {
                RaiseClose(true);
            }
        }

        /// <summary>
        /// Depends on IsAddMode, so it reads "add" until the first successful Submit and "save
        /// changes" after.
        /// </summary>
        public string SubmitButtonText
        {
            get
            {
                if (!IsAddMode)
                {
                    return "Сохранить изменения";
                }

                return "Добавить";
            }
        }

        /// <summary>
        /// A null property name tells bindings that every property changed.
        /// </summary>
        public void Update()
        {
            RaisePropertyChanged(null);
        }

        public event System.EventHandler<CloseDialogEventArgs> Closed;

        /// <summary>
        /// The null check covers the case where nothing has subscribed to Closed.
        /// </summary>
        private void RaiseClose(bool? dialogResult)
        {
            if (Closed != null)
            {
                Closed(this, new CloseDialogEventArgs(dialogResult));
            }
        }

        /// <summary>
        /// Becomes false right after a successful Submit and true again on any later edit.
        /// </summary>
        private bool HasUnsavedChanges
        {
            get
            {
                return oldAddress != address ||
                       oldDetails != details ||
                       oldOfficeLocation != officeLocation ||
                       oldOtherContacts != otherContacts ||
                       oldPhones != phones ||
                       oldServiceHours != serviceHours;
            }
        }

        /// <summary>
        /// Only a close with no result and unsaved edits prompts. Yes submits, and a validation
        /// failure keeps the dialog open. No lets the close proceed without saving. Any other
        /// answer keeps the dialog open. Closes with a result always proceed.
        /// </summary>
        public bool OnDialogClosing(bool? dialogResult)
        {
            if (!dialogResult.HasValue && HasUnsavedChanges)
            {
                var takenAction = dialogService.ShowYesNoCancelMsgBox("Сохранить изменения?", "Информация по адресу");

                if (takenAction == MsgBoxResult.Yes)
                {
                    return Submit();
                }

                if (takenAction == MsgBoxResult.No)
                {
                    return true;
                }

                return false;
            }
            return true;
        }
    }
}
