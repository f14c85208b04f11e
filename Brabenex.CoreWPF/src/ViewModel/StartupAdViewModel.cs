/*
 * Picks one startup ad on construction and rotates through the visible ads across runs by storing
 * the Index of the last one shown. The chosen ad's image data and clickability are copied into
 * properties. The click command opens the ad's URL and closes with a true result when the ad links
 * a company or activity; the close command closes with false.
 */
using GalaSoft.MvvmLight;
using System;
using Brabenex.Model;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.Diagnostics;
using Brabenex.UIVisualization;
using Brabenex.ViewModel.Messages;
using Brabenex.Model.Data;
using Brabenex.Model.Data.Entities;
using System.Collections.Generic;


namespace Brabenex.ViewModel
{

	public class StartupAdViewModel : ViewModelBase, INotifyClose
	{
		private readonly IStartupAd ad;

		private static Random random = new Random();

		public event EventHandler<CloseDialogEventArgs> Closed;

		public StartupAdViewModel(IDataService dataService, ILastDisplayedStartupAdIndexStorage indexStorage)
		{
			int lastIndex = indexStorage.GetLastIndex();
			IList<IStartupAd> ads;
			using (var session = dataService.NewSession())
			{
				ads = session.StartupAdRepo.GetVisibleStartupAdsOrderedByIndex();
			}

			// A negative stored index starts at a random place: random.Next(0, count) - 1 lies
			// from -1 to count - 2. With Index values 0, 1 and 2, a draw of 2 gives lastIndex 1,
			// so the ad with Index 2 is chosen.
			if (ads.Any())
			{
				if (lastIndex < 0)
				{
					lastIndex = random.Next(0, ads.Count) - 1;
				}

				// Takes the first ad whose Index is above the last one shown, and wraps to the
				// first ad otherwise; this depends on the list being in ascending Index order.
				this.ad = ads.FirstOrDefault(x => x.Index > lastIndex) ?? ads.First();
				lastIndex = ad.Index;
			}

			if (ad != null)
			{
				indexStorage.SetLastIndex(lastIndex);

				ImageWidth = ad.ImageWidth;
				ImageHeight = ad.ImageHeight;
				ImageData = ad.ImageData;
				IsClickable = ad.CompanyId.HasValue || ad.ActivityId.HasValue || !string.IsNullOrEmpty(ad.Url);
			}
			else
			{
				// With no ad, -1 is stored so the next run starts at a random ad.
				indexStorage.SetLastIndex(-1);
			}
		}

		public bool HasAd
		{
			get { return ad != null; }
		}

		public int ImageWidth { get; private set; }
		public int ImageHeight { get; private set; }
		public byte[] ImageData { get; private set; }
		public bool IsClickable { get; private set; }
		public IStartupAd Ad { get { return ad; } }

		protected virtual void OnClicked() { }
		protected virtual void OnImpression() { }

		#region ClickAdCommand
		private RelayCommand clickAdCommand;

		public RelayCommand ClickAdCommand
		{
			get
			{
				return clickAdCommand ?? (clickAdCommand = new RelayCommand(() =>
				                                                   	{
																		if (IsClickable)
																		{
																			OnClicked();
																			if (!string.IsNullOrEmpty(ad.Url)) NavigateToUrl();
																			if (ad.CompanyId.HasValue || ad.ActivityId.HasValue)
																			{
																				// Only ads that link a company or activity close the
																				// dialog; an ad with only a URL stays open after the
																				// URL is opened.
																				if(Closed != null) Closed(this, new CloseDialogEventArgs(true));
																			}
																		}
																	},
				                                                   	() => IsClickable));
			}
		}

		private void NavigateToUrl()
		{
			string url = ad.Url;
			if (!url.StartsWith("http://") &&
				!url.StartsWith("https://"))
			{
				url = "http://" + url;
			}
			var wrapMsg = new WrapExternalUrlMessage { Url = url, UrlDestType = ad.UrlDestType, Src = "startup_ad"};
			// Recipients may change Url on the message, and the value read back afterwards is the
			// one that gets opened.
			MessengerInstance.Send(wrapMsg);
			url = wrapMsg.Url;
			Process.Start(new ProcessStartInfo(url));
		}
		#endregion

		private RelayCommand closeCommand;

		public RelayCommand CloseCommand
		{
			get
			{
				return closeCommand ?? (closeCommand = new RelayCommand(() =>
																	{
																		if (Closed != null) Closed(this, new CloseDialogEventArgs(false));
																	}));
			}
		}

    }
}
