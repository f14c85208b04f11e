/*
 * Backs a dialog for reporting a map error at a point, optionally tied to the building found
 * there. The constructor preloads the sender's contact fields from the sender-details manager,
 * picks which request types to offer, and registers two validation rules. SendRequest validates
 * and builds a MapEditRequestData with the point converted to longitude and latitude. It passes
 * that data to the feedback UI manager's progress form. Only when that form reports success are
 * the sender fields written back and then saved or deleted.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Brabenex.Desktop.Model;
using Brabenex.Geom;
using Brabenex.Model.Data.Entities;
using Brabenex.Model.Feedback;
using Brabenex.UIVisualization;
using Brabenex.ViewModel;

namespace Brabenex.Desktop.ViewModel
{
    internal class EditMapRequestViewModel : ValidateableViewModel, INotifyClose, IClosingAware
    {
        private IDialogService dialogService;

        private IFeedbackUIManager feedbackUIManager;

        private ISenderDetailsManager senderDetailsManager;

        private IStatPackStorage statStorage;

        /// <summary>
        /// Null when no building was hit; GetRequestData then sends BuildingId 0.
        /// </summary>
        public IBuilding Building { get; private set; }

        public Point MapPoint { get; private set; }

        public Dictionary<MapEditRequestType, string> RequestTypes { get; private set; }

        private MapEditRequestType? requestType = null;
        /// <summary>
        /// Setting a type also re-notifies Details, because the Details validation rule reads
        /// RequestType.
        /// </summary>
        public MapEditRequestType? RequestType
        {
            get { return requestType; }
            set
            {
                Set(() => RequestType, ref requestType, value);
                RaisePropertyChanged(() => Details);
            }
        }

        private string details;
        public string Details
        {
            get { return details; }
            set
            {
                Set(() => Details, ref details, value);
            }
        }

        /// <summary>
        /// Plain auto-properties that raise no change notifications; they start from the manager's
        /// stored values.
        /// </summary>
        public string SenderPhone { get; set; }
        public string SenderEmail { get; set; }
        public string SenderDetails { get; set; }
        public bool SenderSaveLocally { get; set; }

        public RelayCommand SendCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        
        public EditMapRequestViewModel(IBuilding building, Point mapPoint, 
            IDialogService dialogService, IFeedbackUIManager feedbackUIManager,
            ISenderDetailsManager senderDetailsManager, IStatPackStorage statStorage)
        {
            this.statStorage = statStorage;
            this.dialogService = dialogService;
            this.feedbackUIManager = feedbackUIManager;
            this.senderDetailsManager = senderDetailsManager;

            Building = building;
            MapPoint = mapPoint;

            SenderPhone = senderDetailsManager.Phone;
            SenderEmail = senderDetailsManager.Email;
            SenderDetails = senderDetailsManager.Details;
            SenderSaveLocally = senderDetailsManager.IsSaved;

            // The error types offered depend on whether a building was hit: AddBuilding makes
            // sense only for an empty spot.
            if (building != null)
            {
                RequestTypes = new Dictionary<MapEditRequestType, string>
                {
                    { MapEditRequestType.CorrectBuildingPlacement, "Здание отображено некорректно" }, 
                    { MapEditRequestType.CorrectBuildingAddress, "Адрес здания неверен / не указан" }, 
                    { MapEditRequestType.RemoveBuilding, "Отображено несуществующее здание" },
                    { MapEditRequestType.Other, "Другое" },
                };
            }
            else
            {
                RequestTypes = new Dictionary<MapEditRequestType, string>
                {
                    { MapEditRequestType.AddBuilding, "Не отображено здание" }, 
                    { MapEditRequestType.Other, "Другое" },
                };
            }

            // Fails until a request type is chosen.
            AddValidationRule(
                "RequestType",
                () => !RequestType.HasValue,
                "Выберите тип ошибки.");
            // Details are required only for CorrectBuildingAddress: type Other with empty details
            // passes, and CorrectBuildingAddress with empty details fails.
            AddValidationRule(
                "Details",
                () => RequestType != null && RequestType.Value == MapEditRequestType.CorrectBuildingAddress && string.IsNullOrEmpty(Details),
                "Введите правильный, по вашим данным, адрес.");

            // Follows the same path as HandleSend: the dialog closes with true only if sending
            // succeeded, otherwise it stays open.
            SendCommand = new RelayCommand(() => { if (SendRequest()) RaiseClosed(true); });
            CancelCommand = new RelayCommand(() => RaiseClosed(false));
        }

        private void HandleSend()
        {
            if (SendRequest())
            {
                RaiseClosed(true);
            }
        }

        /// <summary>
        /// Unlike the office dialog, it shows every error at once, one per line. The sender fields
        /// reach the manager only after the progress form returns true, so a failed or cancelled
        /// send leaves the stored details as they were.
        /// </summary>
        private bool SendRequest()
        {
            if (HasErrors)
            {
                var message = string.Join("\n", Errors.ToArray());
                dialogService.ShowExclamationBox(message);
                return false;
            }

            var data = GetRequestData();

            if (feedbackUIManager.ShowSendRequestProgressForm(data))
            {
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

                return true;
            }
            return false;
        }

        private FeedbackRequestData GetRequestData()
        {
            // The map point is in native projection coordinates; after conversion X is the
            // longitude and Y the latitude.
            var p = Projection.NativeToLonlat(MapPoint);
            // SendRequest calls this only after validation has passed, so the RequestType rule
            // ensures RequestType has a value here.
            return new MapEditRequestData
            {
                UserId = statStorage.UserId,
                Details = Details,
                Lon = p.X,
                Lat = p.Y,
                SenderDetails = SenderDetails,
                SenderEmail = SenderEmail,
                SenderPhone = SenderPhone,
                Type = RequestType.Value,
                BuildingId = Building == null ? 0 : Building.BuildingId,
            };
        }

        public event System.EventHandler<CloseDialogEventArgs> Closed;

        private void RaiseClosed(bool dialogResult)
        {
            if (Closed != null)
            {
                Closed(this, new CloseDialogEventArgs(dialogResult));
            }
        }

        /// <summary>
        /// Closing with no result asks whether to send. Yes returns the send result, so a failed
        /// send keeps the dialog open. No closes without sending, and any other answer keeps it
        /// open.
        /// </summary>
        public bool OnDialogClosing(bool? dialogResult)
        {
            if (dialogResult == null)
            {
                var takenAction = dialogService.ShowYesNoCancelMsgBox("Отправить запрос?", "Исправление объектов на карте");

                if (takenAction == MsgBoxResult.Yes)
                {
                    return SendRequest();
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
