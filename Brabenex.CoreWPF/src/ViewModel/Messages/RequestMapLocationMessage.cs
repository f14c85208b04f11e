/*
 * Requests a location pick on the map, carrying the sender, an initial object, a prompt, point and
 * popup flags, and a callback for the chosen object.
 */
using System;

namespace Brabenex.ViewModel.Messages
{
    public class RequestMapLocationMessage
    {
        /// <summary>
        /// Built by the private constructor, so Sender is null and IsCancel is true.
        /// </summary>
        public static readonly RequestMapLocationMessage Cancel = new RequestMapLocationMessage();
        
        public object Sender { get; private set; }
        public object InitialMapObject { get; private set; }
        public Action<object> Callback { get; private set; }
        public bool AllowPoint { get; private set; }
        public bool ShowPopup { get; private set; }
        public string Prompt { get; private set; }

        /// <summary>
        /// Any instance with a null sender also counts as a cancel.
        /// </summary>
        public bool IsCancel { get { return Sender == null; } }

        public RequestMapLocationMessage(object sender, object initialMapObject, string prompt, bool allowPoint, bool showPopup, Action<object> callback)
        {
            Sender = sender;       
            InitialMapObject = initialMapObject;
            Prompt = prompt;
            AllowPoint = allowPoint;
            ShowPopup = showPopup;
            Callback = callback;
        }

        private RequestMapLocationMessage()
        { }
    }
}
