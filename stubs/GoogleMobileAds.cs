// Stand-in for the mobile ads plug-in: no ad network is reached. An ad loads when it has an ad unit
// id and fails with a message when the id is empty; showing a loaded full-screen ad opens and closes
// it at once, the banner prints a line when shown or hidden, and a destroyed ad prints a line.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public readonly List<string> TestDevices = new List<string> ();

		public class Builder
		{
			public AdRequest Build ()
			{
				return new AdRequest ();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize ("Banner"), SmartBanner = new AdSize ("SmartBanner");
		readonly string name;

		AdSize (string name)
		{
			this.name = name;
		}

		public override string ToString ()
		{
			return name;
		}
	}

	public enum AdPosition
	{
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Center
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	/// <summary>What the banner, the interstitial and the rewarded video share.</summary>
	public class Ad
	{
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		protected void Load (string adUnitId)
		{
			loaded = !string.IsNullOrEmpty (adUnitId);
			if (loaded) {
				OnAdLoaded?.Invoke (this, EventArgs.Empty);
			} else {
				OnAdFailedToLoad?.Invoke (this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
			}
		}

		public bool IsLoaded ()
		{
			return loaded;
		}

		public virtual void Show ()
		{
			if (!loaded) {
				return;
			}
			OnAdOpening?.Invoke (this, EventArgs.Empty);
			Play ();
			loaded = false;
			OnAdClosed?.Invoke (this, EventArgs.Empty);
		}

		protected virtual void Play ()
		{
		}

		public void Destroy ()
		{
			loaded = false;
			Console.WriteLine (GetType ().Name + " destroyed");
		}
	}

	public class BannerView : Ad
	{
		readonly string adUnitId;
		readonly AdSize size;
		readonly AdPosition position;

		public BannerView (string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.size = size;
			this.position = position;
		}

		public void LoadAd (AdRequest request)
		{
			Load (adUnitId);
		}

		public override void Show ()
		{
			Console.WriteLine ("Banner shown: " + size + " at " + position);
		}

		public void Hide ()
		{
			Console.WriteLine ("Banner hidden");
		}
	}

	public class InterstitialAd : Ad
	{
		readonly string adUnitId;

		public InterstitialAd (string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd (AdRequest request)
		{
			Load (adUnitId);
		}
	}

	public class RewardBasedVideoAd : Ad
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd ();

		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd (AdRequest request, string adUnitId)
		{
			Load (adUnitId);
		}

		protected override void Play ()
		{
			OnAdStarted?.Invoke (this, EventArgs.Empty);
			OnAdRewarded?.Invoke (this, new Reward { Type = "coins", Amount = 10 });
		}
	}
}
