/*
 * Base for the content shown inside a map popup. Subclasses must supply the map object and may
 * override the default rectangle, resizability and click handling. Visible starts true, and both
 * setters notify even when the value is unchanged.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace Brabenex.ViewModel.Map
{
    public abstract class MapObjectPopupContentViewModel : ViewModelBase
    {
        private bool visible = true;
        private bool canSelectRequestedObject;

        public abstract object MapObject { get; }

        public virtual bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                RaisePropertyChanged(() => Visible);
            }
        }

        public bool CanSelectRequestedObject
        {
            get
            {
                return canSelectRequestedObject;
            }
            set
            {
                canSelectRequestedObject = value;
                RaisePropertyChanged(() => CanSelectRequestedObject);
            }

        }

        public virtual Rect GetDefaultContentRect()
        {
            var contentWidth = 232d;
            var contentHeight = 117d;
            // The default box is 232x117. Its left edge is 64 to the left, and its bottom edge is
            // 29 above, so its top is at -146.
            return new Rect(-64, -contentHeight - 29, contentWidth, contentHeight);
        }

        public virtual bool IsResizable{get{return true;}}

        public virtual void Click()
        {

        }
    }
}
