/*
 * Shows view models in WPF windows and tracks them while they are open. Register maps a view-model
 * type to a factory for its view. Show and ShowDialog both go through one private method: it
 * builds or wraps the window, picks an owner, wires the view model's close, activate and closing
 * hooks, and records the pair in openedWindows until the window closes. That map lets later calls
 * find an owner window by its view model, and lets AnyDialogOpenedFor report what is open. The
 * message boxes and file pickers do not touch either map.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brabenex.UIVisualization;
using Microsoft.Win32;

namespace Brabenex.UIVisualization
{
    public class WPFDialogService : IDialogService
    {
        /// <summary>
        /// Lookup uses viewModel.GetType(), so only the exact runtime type matches; a subclass of a
        /// registered type falls through to the unregistered path.
        /// </summary>
        private Dictionary<Type, Func<object>> registeredDialogs = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// Maps each view model to its open window, keyed by the view model's own equality. An
        /// entry is added just before the window is shown and removed when the window closes.
        /// </summary>
        private Dictionary<object, Window> openedWindows = new Dictionary<object, Window>();

        public void Register(Type viewModelType, Func<object> viewFactoryMethod)
        {
            // A second registration for the same type keeps the first factory and ignores the new
            // one.
            if (!registeredDialogs.ContainsKey(viewModelType))
            {
                registeredDialogs.Add(viewModelType, viewFactoryMethod);
            }
        }

        public void Show(object viewModel, object ownerViewModel = null)
        {
            ShowDialog(viewModel, ownerViewModel, false);
        }

        public bool? ShowDialog(object viewModel, object ownerViewModel = null)
        {
            return ShowDialog(viewModel, ownerViewModel, true);
        }

        /// <summary>
        /// Builds the window in one of three ways. A registered view that is itself a Window is
        /// used as is, a registered view of any other kind is placed in a new Window, and an
        /// unregistered view model is put in a ContentControl, where WPF renders it through a data
        /// template or as its ToString text.
        /// </summary>
        private bool? ShowDialog(object viewModel, object ownerViewModel, bool isModal)
        {
            Window window;

            if (registeredDialogs.ContainsKey(viewModel.GetType()))
            {
                // The factory result is cast to FrameworkElement, so a factory returning anything
                // else throws InvalidCastException here.
                var content = (FrameworkElement)registeredDialogs[viewModel.GetType()]();
                content.DataContext = viewModel;
                if (content is Window)
                {
                    window = (Window)content;
                }
                else
                {
                    // The wrapping window gets a minimum size of 200 by 100 and takes its title
                    // from IHasTitle when the view model has one.
                    window = new Window();
                    window.MinWidth = 200;
                    window.MinHeight = 100;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    if (viewModel is IHasTitle)
                    {
                        window.Title = ((IHasTitle)viewModel).DisplayName;
                    }
                    window.Content = content;
                }
            }
            else
            {
                window = new Window();
                window.MinWidth = 200;
                window.MinHeight = 100;
                if (viewModel is IHasTitle)
                {
                    window.Title = ((IHasTitle)viewModel).DisplayName;
                }
                window.Content = new System.Windows.Controls.ContentControl { Content = viewModel };
            }

            Window ownerWindow;
            // Owner order: first the window of ownerViewModel, if that view model is still open;
            // otherwise the application's main window, but never the window being shown.
            if (ownerViewModel != null && openedWindows.TryGetValue(ownerViewModel, out ownerWindow))
            {
                window.Owner = ownerWindow;
            }
            else if (Application.Current.MainWindow != null && Application.Current.MainWindow != window)
            {
                window.Owner = Application.Current.MainWindow;
            }

            // Centering is set on every owned window, so the unregistered branch, which does not
            // set it itself, is centered too.
            if (window.Owner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // A Window-typed view that already has an icon keeps it; every other window gets the
            // logo from this assembly's resources.
            if (window.Icon == null)
            {
                window.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(
                    Application.GetResourceStream(new Uri("/Brabenex.CoreWPF;component/View/Resources/Images/logo.ico", UriKind.RelativeOrAbsolute)).Stream);
            }

            // The handler is kept in a variable so the Closed handler below can detach it.
            EventHandler<CloseDialogEventArgs> closedHandler = null;
            if (viewModel is INotifyClose)
            {
                ((INotifyClose)viewModel).Closed += closedHandler = (s, e) =>
                    {
                        // WPF lets DialogResult be set only on a window shown through ShowDialog,
                        // so a non-modal window, or one that is not visible, is only closed.
                        if (window.IsVisible & isModal)
                        {
                            window.DialogResult = e.DialogResult;
                        }

                        window.Close();
                    };
            }

            EventHandler activatedHandler = null;
            // Only non-modal windows answer activation requests.
            if (viewModel is INotifyActivate && !isModal)
            {
                ((INotifyActivate)viewModel).Activated += activatedHandler = (s, e) =>
                    {
                        // A minimized window is restored first, and it is activated only if it is
                        // not already active.
                        if (window.WindowState == WindowState.Minimized)
                        {
                            window.WindowState = WindowState.Normal;
                        }

                        if (!window.IsActive)
                        {
                            window.Activate();
                        }
                    };
            }

            if (viewModel is IClosingAware)
            {
                window.Closing += (s, e) =>
                    {
                        // A false return from OnDialogClosing cancels the close; the view model
                        // receives window.DialogResult as it stands at that moment.
                        e.Cancel = !(viewModel as IClosingAware).OnDialogClosing(window.DialogResult);
                    };
            }

            // Runs once the window has closed, whatever way it was closed. IClosedAware is told
            // first, then the handlers are detached and the openedWindows entry is removed, which
            // frees the key for a later Show.
            window.Closed += (s, e) =>
                {
                    if (viewModel is IClosedAware)
                    {
                        (viewModel as IClosedAware).OnDialogClosed(window.DialogResult);
                    }

                    // The view model may be shown again; its handlers for this window go with it.
                    if (closedHandler != null)
                        ((INotifyClose)viewModel).Closed -= closedHandler;
                    if (activatedHandler != null)
                        ((INotifyActivate)viewModel).Activated -= activatedHandler;

                    if (openedWindows.ContainsKey(viewModel))
                    {
                        openedWindows.Remove(viewModel);
                    }
                };

            // Dictionary.Add throws ArgumentException if this view model is already open in
            // another window. The entry is added before showing so that it exists by the time the
            // window can close.
            openedWindows.Add(viewModel, window);

            if (isModal)
            {
                // Blocks until the dialog closes and returns its DialogResult.
                return window.ShowDialog();
            }

            window.Show();
            // A non-modal window gives no result.
            return null;
        }

        public bool ShowConfirmBox(string message)
        {
            // The box is owned by the main window, and any answer other than OK, including closing
            // the box, gives false.
            return (MessageBox.Show(Application.Current.MainWindow, message, "Подтверждение", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK);
        }

        public MsgBoxResult ShowYesNoCancelMsgBox(string message, string caption)
        {
            // Yes is the default button.
            MessageBoxResult boxResult = MessageBox.Show(Application.Current.MainWindow, message, caption,
                MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, MessageBoxResult.Yes);

            return ConvertMessageBoxResult(boxResult);
        }

        private MsgBoxResult ConvertMessageBoxResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK: return MsgBoxResult.OK;
                case MessageBoxResult.Yes: return MsgBoxResult.Yes;
                case MessageBoxResult.No: return MsgBoxResult.No;
                case MessageBoxResult.Cancel: return MsgBoxResult.Cancel;
                // Any other value, MessageBoxResult.None included, maps to None.
                default: return MsgBoxResult.None;
            }
        }

        public void ShowExclamationBox(string message)
        {
            // Unlike the other boxes, this one is shown without an owner window.
            MessageBox.Show(message, "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public string ShowOpenFileDialog(string filter, string initialDirectory)
        {
            var dlg = new OpenFileDialog();

            // A null argument leaves the dialog's own default in place.
            if (initialDirectory != null)
                dlg.InitialDirectory = initialDirectory;

            if (filter != null)
                dlg.Filter = filter;

            var result = dlg.ShowDialog();
            // ShowDialog returns bool?, and only true means a file was chosen; cancelling or
            // closing the dialog gives null.
            if (result == true)
            {
                return dlg.FileName;
            }

            return null;
        }

        public string ShowSaveFileDialog(string filter, string initialFilename)
        {
            var dlg = new SaveFileDialog();

            if (initialFilename != null)
                dlg.FileName = initialFilename;

            if (filter != null)
                dlg.Filter = filter;

            var result = dlg.ShowDialog();
            if (result == true)
            {
                return dlg.FileName;
            }

            return null;
        }

        public bool AnyDialogOpenedFor<T>(out T firstVm) where T : class
        {
            // Matching uses "is", so subclasses and interfaces count here, unlike the exact-type
            // lookup in Register. "First" follows the dictionary's enumeration order, which is not
            // guaranteed to match opening order.
            foreach (var vm in openedWindows.Keys)
            {
                if (vm is T)
                {
                    firstVm = (T)vm;
                    return true;
                }
            }

            // default(T) is null, because T is constrained to a reference type.
            firstVm = default(T);
            return false;
        }
    }
}
