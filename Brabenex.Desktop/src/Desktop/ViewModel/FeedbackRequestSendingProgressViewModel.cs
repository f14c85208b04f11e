/*
 * Drives a progress dialog while one feedback request is sent. The constructor subscribes to the
 * sender's StateChanged event and then starts sending. Both that event and the completion callback
 * copy the sender's State and refresh every binding, so StateMessage, IsProcessing and IsSucceeded
 * are recomputed. The cancel command stops a request still in flight and closes with whether
 * sending succeeded.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Brabenex.Model.Feedback;
using Brabenex.Model.PT;
using Brabenex.UIVisualization;

namespace Brabenex.Desktop.ViewModel
{
    internal class FeedbackRequestSendingProgressViewModel : ViewModelBase, INotifyClose
    {
        IFeedbackSender feedbackSender;

        public FeedbackSenderState State { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public FeedbackRequestSendingProgressViewModel(FeedbackRequestData data, IFeedbackSender feedbackSender)
        {
            this.feedbackSender = feedbackSender;

            // Subscribing before starting the send means no state change raised once sending
            // begins is missed.
            feedbackSender.StateChanged += FeedbackSenderStateChanged;

            feedbackSender.SendFeedbackRequest(data, FeedbackSenderCallback);

            CancelCommand = new RelayCommand(HandleCancel);
        }

        public string StateMessage
        {
            get
            {
                switch (State)
                {
                    case FeedbackSenderState.Canceled:
                        return "Запрос отменен";

                    case FeedbackSenderState.ConnectingToServer:
                        return "Подключение к серверу...";

                    case FeedbackSenderState.Done:
                        return "Данные успешно отправлены";

                    case FeedbackSenderState.Error:
                        return "Ошибка при отправке данных";

                    case FeedbackSenderState.SendingData:
                        return "Отправка данных...";

                    default:
                        return "";
                }
            }
        }

        public bool IsProcessing
        {
            get
            {
                // Only the two in-flight states count; Done, Error and Canceled all mean
                // processing has stopped.
                return (State == FeedbackSenderState.ConnectingToServer) || (State == FeedbackSenderState.SendingData);
            }
        }

        public bool IsSucceeded
        {
            get
            {
                return State == FeedbackSenderState.Done;
            }
        }

        private void FeedbackSenderStateChanged(object sender, EventArgs e)
        {
            State = feedbackSender.State;

            RaisePropertyChanged(null);
        }

        private void FeedbackSenderCallback(SendFeedbackResult result)
        {
            State = feedbackSender.State;

            RaisePropertyChanged(null);
        }

        /// <summary>
        /// While a send is still running State is not Done, so the dialog closes with false; after
        /// a successful send it closes with true.
        /// </summary>
        private void HandleCancel()
        {
            if (IsProcessing)
            {
                feedbackSender.CancelRequest();
            }
            RaiseClosed(IsSucceeded);
        }

        public event EventHandler<CloseDialogEventArgs> Closed;

        private void RaiseClosed(bool? dialogResult)
        {
            if (Closed != null)
            {
                Closed(this, new CloseDialogEventArgs(dialogResult));
            }
        }        
    }
}
