/*
 * Drives the update dialog: it fetches the installer size, downloads the installer to the temp
 * folder with progress, then runs it and ends the application. For a local server the size step is
 * skipped and the download starts at once; otherwise the size is shown and the user starts the
 * download with GoCommand. The private state decides every displayed property, and each state
 * change raises a notification for all of them. Each new step cancels the previous worker before
 * replacing it. From Error, GoCommand restarts the default step.
 */
using System;
using System.Net;
using System.Text;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using Brabenex.UIVisualization;
using Brabenex.Model;

namespace Brabenex.ViewModel
{
	public class AppUpdaterViewModel : ViewModelBase, INotifyClose, IClosedAware, IClosingAware
	{
		/// <summary>
		/// Transitions: GettingInstallerSize leads to ReadyToDownload or Error,
		/// DownloadingInstaller leads to RunningInstaller or Error; a completion that reports
		/// cancellation leaves the state unchanged.
		/// </summary>
		private enum UpdaterState
		{
			GettingInstallerSize,
			ReadyToDownload,
			DownloadingInstaller,
			Error,
			RunningInstaller
		}

		public event EventHandler<CloseDialogEventArgs> Closed;
		
		private IDialogService dialogService;
		private BackgroundWorker currentBgWorker;
		private string installerUrl;
		private bool isLocal;
		private UpdaterState state;
		private int installerSize;
		private IAppInfo appInfo;
		private const int bufferSize = 16384;

		public RelayCommand GoCommand { get; private set; }
		public RelayCommand CancelCommand { get; private set; }
		public int ProgressPercentage { get; private set; }

		public AppUpdaterViewModel(string installerUrl, bool isLocal, IDialogService dialogService, IAppInfo appInfo)
		{
			this.dialogService = dialogService;
			this.installerUrl = installerUrl;
			this.isLocal = isLocal;
			this.appInfo = appInfo;
			
			StartDefaultAction();

			GoCommand = new RelayCommand(HandleGo);
			CancelCommand = new RelayCommand(() => RaiseClosed(false));
		}

		private void StartDefaultAction()
		{
			if (isLocal)
			{
				DownloadInstaller();
			}
			else
			{
				GetInstallerSize();
			}
		}

		public bool IsIndeterminedProgress
		{
			// Only the size request has no percentage; the download reports ProgressPercentage.
			get { return state == UpdaterState.GettingInstallerSize; }
		}

		public bool IsInProgress
		{
			get { return state == UpdaterState.DownloadingInstaller || state == UpdaterState.GettingInstallerSize; }
		}

		public string GoCommandText
		{
			get
			{
				if (state == UpdaterState.Error) return "Повторить";
				if (state == UpdaterState.ReadyToDownload) return "Загрузить";
				// Null in the other states, in which HandleGo does nothing.
				return null;
			}
		}

		private void HandleGo()
		{
			if (state == UpdaterState.Error)
			{
				StartDefaultAction();
			}
			else if (state == UpdaterState.ReadyToDownload)
			{
				DownloadInstaller();
			}
		}

		private void CancelCurrentProcess()
		{
			// Only asks the worker to stop: the download loop checks CancellationPending between
			// chunks, while the size request cannot be interrupted.
			if (currentBgWorker != null && currentBgWorker.IsBusy)
			{
				currentBgWorker.CancelAsync();
			}
		}

		public bool IsError
		{
			get { return state == UpdaterState.Error; }
		}

		public string StatusMessage
		{
			get
			{
				if (state == UpdaterState.GettingInstallerSize)
				{
					return "Получение размера загрузки...";
				}
				if (state == UpdaterState.ReadyToDownload)
				{
					var message = new StringBuilder();
					// ContentLength is -1 when the server sends no length, and then the size line
					// is skipped. Example: 5,347,737 bytes is 5222 KB, which is at least 1024, so
					// 5222/1024.0 is shown as 5.1 MB; 700,000 bytes gives 683 KB.
					if (installerSize > 0)
					{
						message.Append("Размер обновления: ");
						int installerSizeKb = installerSize/1024;

						if (installerSizeKb >= 1024)
						{
							message.Append((installerSizeKb/1024.0).ToString("0.0") + " МБ.");
						}
						else
						{
							message.Append(installerSizeKb + " КБ.");
						}

						message.AppendLine();
					}
					message.Append("Загрузка будет производиться ");
					message.Append(isLocal ? "по локальной сети." : "через Интернет.");

					return message.ToString();
				}
				if (state == UpdaterState.DownloadingInstaller)
				{
					return "Загрузка...";
				}
				if (state == UpdaterState.Error)
				{
					return "При обновлении возникла ошибка.";
				}
				if (state == UpdaterState.RunningInstaller)
				{
					return "Запуск установщика...";
				}
				return null;
			}
		}

		private void GetInstallerSize()
		{
			state = UpdaterState.GettingInstallerSize;
			RaisePropertyChanged((string) null);
			
			CancelCurrentProcess();
			currentBgWorker = new BackgroundWorker();
			
			currentBgWorker.WorkerSupportsCancellation = true;
			currentBgWorker.DoWork += (s, e) =>
			                          	{
			                          		// A full GET is sent; only the status and headers are
			                          		// used, and the response is disposed without reading
			                          		// the body.
			                          		var request = (HttpWebRequest) WebRequest.Create(installerUrl);

			                          		using (var response = (HttpWebResponse) request.GetResponse())
			                          		{
			                          			if (response.StatusCode == HttpStatusCode.OK)
			                          			{
			                          				installerSize = (int) response.ContentLength;
			                          				e.Result = true;
			                          			}
			                          		}
			                          	};
			currentBgWorker.RunWorkerCompleted += (s, e) =>
			                                      	{
			                                      		// Completions from a worker that has since been
			                                      		// replaced are ignored, so a late size answer cannot
			                                      		// overwrite a newer step.
			                                      		if (s != currentBgWorker) return;

			                                      		// Result rethrows the worker's error, so it is read only when there was none.
			                                      		if (e.Error == null && e.Result is bool && (bool) e.Result)
			                                      		{
			                                      			state = UpdaterState.ReadyToDownload;
			                                      			RaisePropertyChanged((string) null);
			                                      			return;
			                                      		}
			                                      		if (!e.Cancelled)
			                                      		{
			                                      			state = UpdaterState.Error;
			                                      			RaisePropertyChanged((string) null);
			                                      		}
			                                      	};
			currentBgWorker.RunWorkerAsync();
		}

		private void DownloadInstaller()
		{
			state = UpdaterState.DownloadingInstaller;
			RaisePropertyChanged((string) null);
			
			CancelCurrentProcess();
			currentBgWorker = new BackgroundWorker();

			currentBgWorker.WorkerSupportsCancellation = true;
			currentBgWorker.WorkerReportsProgress = true;

			// The file name is fixed per application, and FileMode.Create overwrites any earlier
			// download.
			var installerTempPath = Environment.ExpandEnvironmentVariables("%TEMP%\\" + appInfo.AppId + "_Setup.exe");

			// Captured per call, so each download has its own flag; the worker sets it and the
			// completion handler reads it.
			bool isDownloaded = false;

			currentBgWorker.DoWork += (s, e) =>
			                          	{
			                          		var request = (HttpWebRequest) WebRequest.Create(installerUrl);
			                          		using (var response = (HttpWebResponse) request.GetResponse())
			                          		{
			                          			var buffer = new byte[bufferSize];
			                          			using (var fs = new System.IO.FileStream(installerTempPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
			                          			using (var reader = response.GetResponseStream())
			                          			{
			                          				var size = (int) response.ContentLength;
													var downloaded = 0;
			                          				int read;
			                          				do
			                          				{
			                          					// Reads up to bufferSize bytes per chunk. Progress
			                          					// is 100 * downloaded / size truncated, so 65,536 of
			                          					// 200,000 bytes reports 32.
			                          					read = reader.Read(buffer, 0, bufferSize);
			                          					downloaded += read;
			                          					fs.Write(buffer, 0, read);
														// Without a known length (-1) no percentage can be given.
														if (size > 0)
															currentBgWorker.ReportProgress((int)(100.0 * downloaded / size));
			                          				} while (read > 0 && !currentBgWorker.CancellationPending);

													// Without a known length the download is complete when the stream has ended.
													if (size > 0 && downloaded == size || size <= 0 && read == 0)
													{
														// Reached when either the announced byte count was
														// read or, with no length, the stream ended (&&
														// binds tighter than ||); leaving the loop through
														// cancellation keeps isDownloaded false.
														currentBgWorker.ReportProgress(100);
														isDownloaded = true;
													}
			                          			}
			                          		}
			                          	};
			currentBgWorker.ProgressChanged += (s, e) =>
			                                   	{
			                                   		// BackgroundWorker raises ProgressChanged on the
			                                   		// thread that started it, so the property is set
			                                   		// there.
			                                   		ProgressPercentage = e.ProgressPercentage;
													RaisePropertyChanged(() => ProgressPercentage);
			                                   	};
			currentBgWorker.RunWorkerCompleted += (s, e) =>
			                                      	{
			                                      		if (isDownloaded)
			                                      		{
			                                      			RunInstaller(installerTempPath);
			                                      			return;
			                                      		}
		
			                                      		// Anything other than a finished download becomes
			                                      		// Error, unless the worker reports cancellation.
			                                      		if (!e.Cancelled)
			                                      		{
			                                      			state = UpdaterState.Error;
			                                      			RaisePropertyChanged((string)null);
			                                      		}
			                                      	};
			currentBgWorker.RunWorkerAsync();
		}

		private void RunInstaller(string localInstallerPath)
		{
			state = UpdaterState.RunningInstaller;
			RaisePropertyChanged((string)null);
			
			// A uniquely named script in the temp folder holds the quoted installer path with the
			// /R argument; the quotes keep a path with spaces together.
			string batchFilePath = Environment.ExpandEnvironmentVariables("%TEMP%\\" + Guid.NewGuid() + ".cmd");
			var sw = new System.IO.StreamWriter(batchFilePath);
			string command = "\"" + localInstallerPath + "\" /R";
			sw.WriteLine(command);
			sw.Close();
			var process = new System.Diagnostics.Process();
			process.StartInfo.FileName = batchFilePath;
			process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			// The script runs as its own hidden process and keeps running after this application
			// exits with code 0.
			process.Start();
			
			Environment.Exit(0);
		}

		private void RaiseClosed(bool dialogResult)
		{
			if (Closed != null)
			{
				Closed(this, new CloseDialogEventArgs(dialogResult));
			}
		}


		public bool OnDialogClosing(bool? dialogResult)
		{
			// Only a null result asks for confirmation, not the false that CancelCommand sends,
			// and only while a size request or download is running; answering no keeps the dialog
			// open.
			if (dialogResult == null)
			{
				if (state == UpdaterState.DownloadingInstaller || state == UpdaterState.GettingInstallerSize)
				{
					if (!dialogService.ShowConfirmBox("Отменить текущую операцию?"))
					{
						return false;
					}
				}
			}
			return true;
		}

		public void OnDialogClosed(bool? dialogResult)
		{
			// However the dialog closed, a running worker is asked to stop.
			CancelCurrentProcess();
		}
	}
}
