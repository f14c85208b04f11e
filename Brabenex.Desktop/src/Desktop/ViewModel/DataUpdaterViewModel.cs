/*
 * Runs the application's data update and exposes its progress, result and available actions for
 * binding. The constructor builds the commands, subscribes to the updater's ProgressChanged and
 * UpdateCompleted events, creates the auto-hide timer and then starts the first update.
 * ProgressChanged copies each progress report into the properties. UpdateCompleted records the
 * result, decides whether the window becomes visible, re-evaluates every command and may hand over
 * to the force-updates view model. StartUpdate is the single entry point for a run and is called
 * again by RepeatCommand; StatusMessage derives its text from IsCompleted, ProcessingState and
 * ResultType.
 */
namespace Brabenex.Desktop.ViewModel
{
    using System.Diagnostics;
    using System.Linq;
    using GalaSoft.MvvmLight.Command;
    using Ninject;
    using Brabenex.Desktop.ConfigSections;
    using Brabenex.Desktop.Data;
    using Brabenex.Diagnostics;
    using Brabenex.View;
    using System.Timers;


    public class DataUpdaterViewModel : GalaSoft.MvvmLight.ViewModelBase, IDataUpdaterViewModel
    {
        /// <summary>
        /// The constructor subscribes to this updater's events, and several commands read its
        /// Logger, IsBusy and CancelationPending in their CanExecute checks.
        /// </summary>
        private readonly IDataUpdater dataUpdater;
        private readonly ILocalDatabaseInfo dbInfo;

        /// <summary>
        /// Текущее состояние обработки.
        /// </summary>
        public DataUpdaterProgressState ProcessingState
        {
            get;
            private set;
        }

        /// <summary>
        /// Процент выполнения (если безразмерная задача - то игнорировать)
        /// </summary>
        public int ProgressPercentage
        {
            get;
            private set;
        }

        /// <summary>
        /// Текущий сервер для загрузки данных.
        /// </summary>
        public UpdateServerSettings CurrentServer
        {
            get;
            private set;
        }

        /// <summary>
        /// Завершено ли обновление.
        /// </summary>
        public bool IsCompleted
        {
            get;
            private set;
        }

        /// <summary>
        /// Тип результата завершения (если обновление ещё не запускалось, или ещё не завершилось - значение не имеет).
        /// </summary>
        public DataUpdateResultType? ResultType
        {
            get;
            private set;
        }

        /// <summary>
        /// Видимо ли окно?
        /// </summary>
        public bool IsVisible
        {
            get;
            private set;
        }

        /// <summary>
        /// Определяет, идёт ли сейчас загрузка обновлений.
        /// </summary>
        public bool IsInProgress
        {
            get
            {
                // Only the DownloadingPackages stage counts as in progress. Fetching and processing the
                // update list do not.
                return !IsCompleted && ProcessingState == DataUpdaterProgressState.DownloadingPackages;
            }
        }

        /// <summary>
        /// Суммарный размер загружаемых файлов.
        /// </summary>
        public string DownloadSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Команда: применить обновления перезапуском приложения.
        /// </summary>
        public RelayCommand ApplyUpdatesViaRestartCommand
        {
            get;
        }

        /// <summary>
        /// Команда: показать лог обновления.
        /// </summary>
        public RelayCommand ShowLogCommand
        {
            get;
        }

        /// <summary>
        /// Команда: скрыть окно обновления и продолжить без обновления.
        /// </summary>
        public RelayCommand HideCommand
        {
            get;
        }

        /// <summary>
        /// Команда: повторить попытку обновления.
        /// </summary>
        public RelayCommand RepeatCommand
        {
            get;
        }

        /// <summary>
        /// Команда: отменить обновления.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get;
        }

        /// <summary>
        /// The interval is set only in UpdateCompleted, just before Start. The Elapsed handler
        /// stops the timer, so each start hides the window once. With no SynchronizingObject set,
        /// System.Timers raises Elapsed on a thread-pool thread.
        /// </summary>
        private readonly Timer autoHideTimer;

        /// <summary>
        /// The commands are created before StartUpdate runs, because StartUpdate raises
        /// CanExecuteChanged on every one of them. The event handlers are attached before the first
        /// UpdateAsync call, so progress and completion of that run reach this instance.
        /// </summary>
        public DataUpdaterViewModel(IDataUpdater dataUpdater, ILocalDatabaseInfo dbInfo, IAppRestarter appRestarter)
        {
            this.dataUpdater = dataUpdater;
            this.dbInfo = dbInfo;

            // Restarting is offered only after a run has finished with Success. Running a restart
            // is left entirely to the injected IAppRestarter.
            this.ApplyUpdatesViaRestartCommand = new RelayCommand(
                () =>
                {
                    appRestarter.Restart();
                },
                () =>
                {
                    return this.IsCompleted && this.ResultType == DataUpdateResultType.Success;
                },
                keepTargetAlive: true
            );

            this.HideCommand = new RelayCommand(
                () =>
                {
                    this.IsVisible = false;
                    this.RaisePropertyChanged(() => IsVisible);
                },
                () =>
                {
                    // Error allows hiding only after completion. NotConfigured, Success and
                    // Canceled allow it whenever ResultType holds them, and ResultType
                    // is null while an update runs.
                    return (this.IsCompleted && this.ResultType == DataUpdateResultType.Error) || this.ResultType == DataUpdateResultType.NotConfigured || this.ResultType == DataUpdateResultType.Success || this.ResultType == DataUpdateResultType.Canceled;
                },
                keepTargetAlive: true
            );

            // The log can be opened only when the updater's logger writes to a text file and the
            // run has ended in Error. Process.Start receives the log file's path.
            this.ShowLogCommand = new RelayCommand(
                () =>
                {
                    if (this.dataUpdater.Logger is TextFileLogger)
                    {
                        Process.Start(((TextFileLogger)this.dataUpdater.Logger).LogPath);
                    }
                },
                () =>
                {
                    return this.dataUpdater.Logger is TextFileLogger && this.IsCompleted && this.ResultType == DataUpdateResultType.Error;
                },
                keepTargetAlive: true
            );

            // Repeat is offered after Error or Canceled. It calls StartUpdate, which clears the
            // previous result before the new run begins.
            this.RepeatCommand = new RelayCommand(
                () =>
                {
                    this.StartUpdate();
                },
                () =>
                {
                    return this.IsCompleted && (this.ResultType == DataUpdateResultType.Error || this.ResultType == DataUpdateResultType.Canceled);
                },
                keepTargetAlive: true
            );

            // After CancelAsync the command raises its own CanExecuteChanged. CancelationPending
            // then disables the button while the updater winds down.
            this.CancelCommand = new RelayCommand(
                () =>
                {
                    this.dataUpdater.CancelAsync();
                    this.CancelCommand.RaiseCanExecuteChanged();
                },
                () =>
                {
                    return this.dataUpdater.IsBusy && !dataUpdater.CancelationPending;
                },
                keepTargetAlive: true
            );

            this.dataUpdater.ProgressChanged += this.ProgressChanged;
            this.dataUpdater.UpdateCompleted += this.UpdateCompleted;

            this.autoHideTimer = new Timer();
            // This handler shares the hiding logic of HideCommand. It sets IsVisible and raises
            // the change itself, because nothing else notifies the view at that moment.
            this.autoHideTimer.Elapsed += (s, e) =>
                {
                    this.IsVisible = false;
                    this.RaisePropertyChanged(() => IsVisible);
                    this.autoHideTimer.Stop();
                };

            // The update begins as soon as the view model is constructed. No separate start call
            // is needed.
            this.StartUpdate();
        }

        /// <summary>
        /// IsCompleted and ResultType are reset before UpdateAsync. StatusMessage then takes its
        /// ProcessingState branch, and every completion-gated command disables. ProcessingState and
        /// IsVisible are not reset, so the first progress event of a repeated run is compared with
        /// the state the previous run ended in.
        /// </summary>
        private void StartUpdate()
        {
            this.IsCompleted = false;
            this.ResultType = null;

            UpdateServerSettings[] updateServers = this.GetUpdateServers();

            this.dataUpdater.UpdateAsync(VersionInfo.Version, this.dbInfo, updateServers);
            // A null property name tells bindings that all properties changed. Commands are not
            // covered by this, so each one raises CanExecuteChanged below.
            this.RaisePropertyChanged(null);

            this.HideCommand.RaiseCanExecuteChanged();
            this.ApplyUpdatesViaRestartCommand.RaiseCanExecuteChanged();
            this.RepeatCommand.RaiseCanExecuteChanged();
            this.ShowLogCommand.RaiseCanExecuteChanged();
            this.CancelCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Every configured server element is mapped, whether it is enabled or not; disabled ones
        /// carry IsEnabled false. IsOverInternet is always true. An empty Servers collection yields
        /// an empty array.
        /// </summary>
        private UpdateServerSettings[] GetUpdateServers()
        {
            return
               (
                    from UpdateServerSettingsElement x in UpdateServerConfigSection.GetSection().Servers
                    select new UpdateServerSettings
                    {
                        Url = x.Url,
                        IsEnabled = x.IsEnabled,
                        IsOverInternet = true,
                    }
                ).ToArray();
        }

        

        /// <summary>
        /// Sets IsCompleted before ResultType, then decides visibility and refreshes StatusMessage
        /// and all commands. After that it arms the auto-hide timer or consults the force-updates
        /// view model, depending on the result.
        /// </summary>
        private void UpdateCompleted(object sender, DataUpdateCompletedEventArgs e)
        {
            this.IsCompleted = true;
            this.RaisePropertyChanged(() => this.IsCompleted);
            this.RaisePropertyChanged(() => this.IsInProgress);
            this.ResultType = e.ResultType;
            this.RaisePropertyChanged(() => this.ResultType);

            // Only Success, Error and NeedNewSWVersion bring a hidden window back. NotNeeded,
            // NotConfigured and Canceled leave visibility as it was.
            if (!this.IsVisible && (
                this.ResultType == DataUpdateResultType.Success
                    || this.ResultType == DataUpdateResultType.Error
                    || this.ResultType == DataUpdateResultType.NeedNewSWVersion))
            {
                this.IsVisible = true;
                this.RaisePropertyChanged(() => this.IsVisible);
            }

            this.RaisePropertyChanged(() => this.StatusMessage);

            this.ApplyUpdatesViaRestartCommand.RaiseCanExecuteChanged();
            this.ShowLogCommand.RaiseCanExecuteChanged();
            this.HideCommand.RaiseCanExecuteChanged();
            this.RepeatCommand.RaiseCanExecuteChanged();
            this.CancelCommand.RaiseCanExecuteChanged();

            // The timer is armed only when the window is already visible and no update was needed.
            // Interval is in milliseconds, so 10000 hides the window after ten seconds.
            if (this.IsVisible && this.ResultType == DataUpdateResultType.NotNeeded)
            {
                this.autoHideTimer.Interval = 10000;
                this.autoHideTimer.Start();
            }

            // Every result other than a successful data update asks the force-updates view model
            // whether to show itself, including NotNeeded and Canceled.
            if (this.ResultType != DataUpdateResultType.Success)
            {
                // A new instance is created through the locator for each completion. It is shown,
                // with this view model passed in, only when its ShouldBeDisplayed is true.
                ForceUpdatesViewModel viewModel = ViewModelLocator.NewForceUpdates();

                if (viewModel.ShouldBeDisplayed)
                {
                    viewModel.Show(this);
                }
            }

        }

        /// <summary>
        /// Copies the percentage, server and formatted download size from each report. The window
        /// is opened when the state changes, and ProcessingState is stored afterwards.
        /// </summary>
        private void ProgressChanged(object sender, DataUpdateProgressChangedEventArgs e)
        {
            this.ProgressPercentage = e.ProgressPercentage;
            this.CurrentServer = e.CurrentServer;
            // The size is kept as display text. StatusMessage inserts it into the
            // DownloadingPackages message.
            this.DownloadSize = FileInfoHelper.GetFileSizeString(e.DownloadSize);

            // The window is shown only on the transition into DownloadingPackages. Later progress
            // events in the same state do not reopen a window the user has hidden.
            if (this.ProcessingState != e.State && e.State == DataUpdaterProgressState.DownloadingPackages)
            {
                this.IsVisible = true;
            }

            this.ProcessingState = e.State;
            // This single notification also covers IsVisible, IsInProgress and StatusMessage.
            // Command availability is not re-evaluated on progress events.
            this.RaisePropertyChanged(null);

        }

        /// <summary>
        /// Before completion the text follows ProcessingState; after completion it follows
        /// ResultType. The completed branch reads ResultType.Value, which UpdateCompleted assigns
        /// right after it sets IsCompleted.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                string res;

                if (!this.IsCompleted)
                {
                    switch (this.ProcessingState)
                    {
                        case DataUpdaterProgressState.DownloadingIndex:
                            res = "Получение информации об обновлениях...";
                            break;
                        case DataUpdaterProgressState.CheckingUpdates:
                            res = "Определение файлов для загрузки...";
                            break;
                        case DataUpdaterProgressState.DownloadingPackages:
                            res = string.Format("Загрузка обновлений ({0})...", this.DownloadSize);
                            break;
                        default:
                            // A state with no message of its own is shown by its enum name.
                            res = this.ProcessingState.ToString();
                            break;
                    }
                }
                else
                {
                    switch (this.ResultType.Value)
                    {
                        case DataUpdateResultType.Canceled:
                            res = "Обновление данных отменено.";
                            break;
                        case DataUpdateResultType.Error:
                            res = "Возникла ошибка при обновлении данных.";
                            break;
                        case DataUpdateResultType.NeedNewSWVersion:
                            res = "Необходимо обновить версию приложения.";
                            break;
                        case DataUpdateResultType.NotConfigured:
                            res = "Обновление данных не настроено.";
                            break;
                        case DataUpdateResultType.NotNeeded:
                            res = "Обновление данных не требуется";
                            break;
                        case DataUpdateResultType.Success:
                            res = "Обновление данных успешно завершено";
                            break;
                        default:
                            // A result with no message of its own is shown through
                            // ResultType.ToString, which gives the enum name.
                            res = this.ResultType.ToString();
                            break;
                    }
                }

                return res;
            }
        }
    }
}
