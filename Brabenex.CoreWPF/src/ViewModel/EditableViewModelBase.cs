/*
 * Runs an edit, cancel and accept cycle for a view model whose subclass loads its editable values
 * in FetchEditableProperties and saves them in CommitChanges. Each transition reloads the values,
 * switches IsInEditMode, raises change for all properties and then refreshes the three commands'
 * enabled state. Accept stays in edit mode and reports Errors while HasErrors is true.
 */
using System;
using System.Linq;
using Brabenex.UIVisualization;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;

namespace Brabenex.ViewModel
{
    public abstract class EditableViewModelBase : ValidateableViewModel, IDataErrorInfo
    {
        #region Fields
        protected readonly IDialogService dialogService;
        #endregion

        #region Protected methods
        /// <summary>
        /// Called on entering edit mode, on cancel, after accept and when editing is revoked, so it
        /// must reset every editable value from the stored data.
        /// </summary>
        protected abstract void FetchEditableProperties();
        protected abstract void CommitChanges();
        #endregion

        #region Public properties
        private bool canEdit = true;

        public virtual bool CanEdit
        {
            get
            {
                return canEdit;
            }
            set
            {
                // Taking editing away leaves edit mode as Cancel does: the edits are discarded by a
                // fetch and every bound property is refreshed.
                if (base.Set(() => CanEdit, ref canEdit, value) && !value && this.IsInEditMode)
                {
                    this.FetchEditableProperties();
                    this.IsInEditMode = false;
                    this.RaisePropertyChanged(null);
                }
                UpdateCommandsState();
            }
        }

        void UpdateCommandsState()
        {
            this.EditCommand.RaiseCanExecuteChanged();
            this.CancelCommand.RaiseCanExecuteChanged();
            this.AcceptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Raises no change of its own. Callers follow it with RaisePropertyChanged(null), which
        /// refreshes every binding.
        /// </summary>
        public bool IsInEditMode { get; private set; }

        public RelayCommand EditCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand AcceptCommand { get; private set; }
        #endregion

        #region Contructors
        public EditableViewModelBase(IDialogService dialogService)
        {
            this.dialogService = dialogService;

            this.EditCommand = new RelayCommand(() =>
                {
                    this.FetchEditableProperties();
                    this.IsInEditMode = true;
                    this.RaisePropertyChanged(null);
                    this.UpdateCommandsState();
                },
                () => { return this.CanEdit && !this.IsInEditMode; });

            this.CancelCommand = new RelayCommand(() =>
                {
                    this.FetchEditableProperties();
                    this.IsInEditMode = false;
                    this.RaisePropertyChanged(null);
                    this.UpdateCommandsState();
                },
                () => { return this.IsInEditMode; });

            this.AcceptCommand = new RelayCommand(() =>
                {
                    // With errors, nothing is committed or reloaded and edit mode is kept, so the
                    // user can correct the input.
                    if (this.HasErrors)
                    {
                        this.RaisePropertyChanged(null);  // обновить кнопку бара редактирования
                        this.ReportErrors();
                        return;
                    }

                    try
                    {
                        this.CommitChanges();
                    }
                    catch (Exception ex)
                    {
                        // The default handler rethrows, which skips the reload and exit below. An
                        // override that returns lets accept finish and leave edit mode with the
                        // stored values reloaded.
                        this.HandleCommitException(ex);
                    }

                    this.FetchEditableProperties();
                    this.IsInEditMode = false;

                    this.RaisePropertyChanged(null);
                    this.UpdateCommandsState();
                },
                () => { return this.IsInEditMode; });
        }
        /// <summary>
        /// All messages from Errors go into one exclamation box, one per line.
        /// </summary>
        protected virtual void ReportErrors()
        {
            this.dialogService.ShowExclamationBox(String.Join("\n", this.Errors.ToArray()));
        }

        protected virtual void HandleCommitException(Exception ex)
        {
            throw ex;  // переброс здесь для возможности вызова из подкласса
        }
        #endregion
    }
}
