using System;

namespace Brabenex.UIVisualization
{
    /// <summary>
    /// View-model-first dialog service: windows are chosen by view model type and looked up by view
    /// model instance.
    /// </summary>
    public interface IDialogService
    {
        void Register(Type viewModelType, Func<object> viewFactoryMethod);
        bool? ShowDialog(object viewModel, object ownerViewModel = null);
        
        /// <summary>
        /// Shows confirmation MessageBox with OK and Cancel Buttons. Returns true if OK button was pressed, otherwise false
        /// </summary>
        bool ShowConfirmBox(string message);

        /// <summary>
        /// Shows confirmation MessageBox with Yes, No and Cancel Buttons. Returns one of MsgBoxResult values
        /// </summary>
        MsgBoxResult ShowYesNoCancelMsgBox(string message, string caption);
        
        void ShowExclamationBox(string message);
        string ShowOpenFileDialog(string filter, string initialDirectory);
        string ShowSaveFileDialog(string filter, string initialFilename);
        /// <summary>
        /// Modeless counterpart of ShowDialog; returns at once.
        /// </summary>
        void Show(object viewModel, object ownerViewModel = null);

        /// <summary>
        /// Use this method to link visibiliy of UI with View Model. Returns true if any opened dialog has view model of the specified type.
        /// </summary>
        bool AnyDialogOpenedFor<T>(out T firstVm) where T : class;
    }
}
