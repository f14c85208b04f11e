/*
 * Checks for a newer application version in the background after construction and exposes it for
 * an info panel, with commands to close the panel, open a details link or start the update. A
 * worker waits the configured delay and asks each server in turn for its version text. It passes
 * the first readable answer to the thread that built the view model, where the answer is compared
 * with the running version and recorded. The update command builds the installer address from the
 * chosen server and opens a dialog created by the updater factory.
 */
using System;
using GalaSoft.MvvmLight;
using Brabenex.Model;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using System.Diagnostics;
using Brabenex.UIVisualization;
using Brabenex.Model.Data;
using GalaSoft.MvvmLight.Messaging;

namespace Brabenex.ViewModel
{
	public class AppUpdateCheckerViewModel : ViewModelBase
	{
		/// <summary>
		/// Url holds only the host part, because the code prepends the scheme and appends file
		/// names; IsLocal selects the shorter request timeout and is passed on to the updater.
		/// </summary>
		public class UpdateServerInfo
		{
			public string Url { get; set; }
			public bool IsLocal { get; set; }
		}

		private readonly IDialogService dialogService;
		private readonly IUpdaterViewModelFactory updaterViewModelFactory;
		private readonly UpdateServerInfo[] servers;
		private readonly IAppInfo appInfo;
		private readonly string detailsLink;
		private readonly int timeoutBeforeUpdate;
		private readonly INewVersionCheckInfo newVersionCheckInfo;

		public bool UpdateAvailable { get; private set; }
		public bool ShowInfo { get; private set; }
		public UpdateServerInfo ServerInfo { get; private set; }
		public string NewVersion { get; private set; }

		public RelayCommand CloseInfoCommand { get; private set; }
		public RelayCommand DoUpdateCommand { get; private set; }
		public RelayCommand ShowDetailsCommand { get; private set; }

		private void Log(string message)
		{
		}

		public AppUpdateCheckerViewModel(IDialogService dialogService,
			IUpdaterViewModelFactory updaterViewModelFactory,
			IAppInfo appInfo,
			UpdateServerInfo[] servers,
			string detailsLink,
			int timeoutBeforeUpdate,
			INewVersionCheckInfo newVersionCheckInfo
		)
		{
			this.dialogService = dialogService;
			this.updaterViewModelFactory = updaterViewModelFactory;
			this.servers = servers;
			this.appInfo = appInfo;
			this.detailsLink = detailsLink;
			this.timeoutBeforeUpdate = timeoutBeforeUpdate;
			this.newVersionCheckInfo = newVersionCheckInfo;
			
			CloseInfoCommand = new RelayCommand(() =>
			                                    	{
			                                    		ShowInfo = false;
														RaisePropertyChanged(() => ShowInfo);
			                                    	}, keepTargetAlive: true);

			// Enabled only when there is a details link; the handler also requires ServerInfo,
			// which is set only after a newer version has been found.
			ShowDetailsCommand = new RelayCommand(HandleShowDetails, () => !string.IsNullOrEmpty(detailsLink), keepTargetAlive: true);
			DoUpdateCommand = new RelayCommand(HandleDoUpdate);

			CheckUpdatesAsync();
		}

		private void HandleCheckUpdatesCallback(string newVersion, string errorMessage, UpdateServerInfo server)
		{
			// Version.txt usually ends with a line break, which is no part of the version.
			if (newVersion != null)
				newVersion = newVersion.Trim();
			bool updateAvailable = newVersion != null;
			if (updateAvailable)
			{
				var verNew = new Version(newVersion);
				var verCurrent = new Version(appInfo.Version);
				// Version compares component by component, so 1.2.10 is newer than 1.2.9; an equal
				// or older version leaves the panel hidden.
				updateAvailable = verNew.CompareTo(verCurrent) > 0;
			}
			
			if (updateAvailable)
			{
				ServerInfo = server;
				UpdateAvailable = true;
				ShowInfo = true;
				NewVersion = newVersion;
				// A null name raises change notification for every property at once.
				RaisePropertyChanged((string)null);
			}

			if (newVersion != null)
			{
				// The last seen version and today's date are stored whenever a server answered,
				// even when that version is not newer.
				newVersionCheckInfo.LastNewVersion = newVersion;
				newVersionCheckInfo.LastNewVersionCheckDate = DateTime.Today;
			}
		}

		private void HandleShowDetails()
		{
			if (ServerInfo != null && !string.IsNullOrEmpty(detailsLink))
			{
				Process.Start(new ProcessStartInfo(detailsLink));
			}
		}

		private void HandleDoUpdate()
		{
			if (NewVersion == null) return;

			// The panel is hidden while the updater dialog call runs and is shown again in
			// finally, even if creating or showing the updater throws.
			ShowInfo = false;
			RaisePropertyChanged(() => ShowInfo);
			try
			{

				// The address is built from the server's Url, then AppId, "_Setup_", the new
				// version and ".exe".
				string setupUrl = "http://" + ServerInfo.Url + "/" + appInfo.AppId + "_Setup_" + NewVersion + ".exe";
				var updater = updaterViewModelFactory.CreateUpdater(setupUrl, ServerInfo.IsLocal);
				dialogService.ShowDialog(updater, null);
			}
			finally
			{
				ShowInfo = true;
				RaisePropertyChanged(() => ShowInfo);
			}
		}

		private void CheckUpdatesAsync()
		{

			var bg = new BackgroundWorker();
			// Captured here on the constructing thread, so the worker can run the callback on that
			// thread's dispatcher.
			var dispatcher = Dispatcher.CurrentDispatcher;

			bg.DoWork += (s, e) =>
			             	{
			             		Thread.Sleep(timeoutBeforeUpdate);
								
								var currVersion = new Version(appInfo.Version);
								Version newVersion = null;
								Log("Checking updates started");

			             		foreach (var server in servers)
			             		{
			             			string newVersionString = null;
									try
									{
										string url = "http://" + server.Url + "/Version.txt";
										Log("Requesting " + url);
										var wr = (HttpWebRequest) WebRequest.Create(url);
										// Local servers get a 15 s timeout and all others 30 s.
										wr.Timeout = server.IsLocal ? 15000 : 30000;
					             		using (var response = (HttpWebResponse) wr.GetResponse())
					             		using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
					             			newVersionString = reader.ReadToEnd();

										newVersion = new Version(newVersionString.Trim());
									}
									catch (Exception exc)
									{
										Log("Error: " + exc.Message);
										// A failed request or an unparsable version moves on to
										// the next server; if every server fails, no callback runs
										// and no update is shown.
										continue;
									}
									Log("Version received: " + newVersionString);

									if (newVersion.CompareTo(currVersion) > 0)
									{
										Log("Sending update available message");
									}
			             			
									// Invoke waits until the UI thread has run the callback, and
									// the loop then returns, so only the first server that
									// answered is used.
									dispatcher.Invoke(
			             				new Action(() => HandleCheckUpdatesCallback(newVersionString, null, server)),
										DispatcherPriority.Background);

									return;
								}
			             	};
			bg.RunWorkerCompleted += (s, e) =>
			                         	{
											if (e.Error != null)
											{
												HandleCheckUpdatesCallback(null, e.Error.Message, null);
											}
											Log("Done");
										};
			bg.RunWorkerAsync();
		}
	}
}
