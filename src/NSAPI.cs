/*
 * Persistent service object, reached through the static instance, for AdMob banner, interstitial
 * and rewarded-video ads, Chartboost interstitials, Firebase event logging and the rate-us and OK
 * dialogs. Each AdMob callback prints a trace and re-raises an NSAPI event, translating failure
 * and reward arguments into NSAPI's own EventArgs types. Timing rules are kept in PlayerPrefs as
 * epoch seconds or counters: the rewarded-video cooldown, the gap between Chartboost shows and the
 * launch count for the rate-us prompt. Load methods must run before the matching show methods, and
 * closed interstitials and rewarded videos reload themselves.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
using ChartboostSDK;
using Firebase;
using Firebase.Analytics;
using UnityEngine.UI;

/// <summary>
/// Library-neutral banner sizes, mapped to AdMob's AdSize in loadBannerAd; any other value falls
/// back to a standard banner.
/// </summary>
public enum NSAPI_AdSize
{
	banner,
	smart_banner
}

/// <summary>
/// Banner positions mapped one to one onto AdMob's AdPosition; any other value falls back to
/// bottom.
/// </summary>
public enum NSAPI_AdPosition
{
	top,
	bottom,
	top_left,
	top_right,
	bottom_left,
	bottom_right,
	center
}


/// <summary>
/// Reward data passed to OnRewardedVideoAdRewarded, copied field by field from the AdMob Reward.
/// </summary>
public class NSAPI_RewardEventArgs : EventArgs
{
	public string Type { get; set; }
	public double Amount { get; set; }
}

/// <summary>
/// Failure message copied from AdMob's AdFailedToLoadEventArgs for the three FailedToLoad events.
/// </summary>
public class NSAPI_AdFailedToLoadEventArgs : EventArgs
{
	public string Message { get; set; }
}

public class NSAPI : MonoBehaviour
{
	/// <summary>
	/// Set once the rewarded-video handlers are attached. Later loads reuse the shared
	/// RewardBasedVideoAd.Instance, so attaching again would fire every handler twice.
	/// </summary>
	private bool rewardedVideoAd_handler_registered = false;

	public GameObject rateUsPanel;
	public GameObject okDialog;

	public Text okDialogText;

	/// <summary>
	/// Ad unit ids read by loadBannerAd, loadInterstitialAd and loadRewardedVideoAd.
	/// </summary>
	public string admob_android_banner_adunit_id = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
	public string admob_android_interstitial_adunit_id = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
	public string admob_android_rewarded_video_adunit_id = "YOUR_ADMOB_REWARDED_VIDEO_AD_UNIT_ID";

	public string admob_ios_banner_adunit_id = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
	public string admob_ios_interstitial_adunit_id = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
	public string admob_ios_rewarded_video_adunit_id = "YOUR_ADMOB_REWARDED_VIDEO_AD_UNIT_ID";

	public string android_package_name = "com.fentavia.bowmaster";
	public string itunes_app_id = "YOUR_ITUNES_APP_ID";

	/// <summary>
	/// Cooldown between rewarded videos, in hours; a value of 4 gives 14400 seconds in
	/// isReadyToShowNextRewardVideo.
	/// </summary>
	public int rewarded_video_hours = 4;
	/// <summary>
	/// When both kinds of ad are ready, showInterstitialAd picks Chartboost if a random value in
	/// [0, ratio] is below 1. With 3, that is about one show in three.
	/// </summary>
	public int interstitial_to_recommend_ratio = 3;

	/// <summary>
	/// Minimum minutes between Chartboost shows, checked by isRecommendGameReady.
	/// </summary>
	public int recommend_min = 1;


	/// <summary>
	/// Added, together with "SIMULATOR", to the test devices of every AdRequest.
	/// </summary>
	public string admob_test_device_id = "YOUR_ADMOB_TEST_DEVICE_ID";

	/// <summary>
	/// Each event is raised by the matching Handle method after AdMob's callback; subscribers
	/// receive the original sender.
	/// </summary>
	public event EventHandler<EventArgs> OnBannerAdLoaded;
	public event EventHandler<NSAPI_AdFailedToLoadEventArgs> OnBannerAdFailedToLoad;
	public event EventHandler<EventArgs> OnBannerAdOpening;
	public event EventHandler<EventArgs> OnBannerAdLeavingApplication;
	public event EventHandler<EventArgs> OnBannerAdClosed;

	public event EventHandler<EventArgs> OnInterstitialAdLoaded;
	public event EventHandler<NSAPI_AdFailedToLoadEventArgs> OnInterstitialAdFailedToLoad;
	public event EventHandler<EventArgs> OnInterstitialAdOpening;
	public event EventHandler<EventArgs> OnInterstitialAdLeavingApplication;
	public event EventHandler<EventArgs> OnInterstitialAdClosed;

	public event EventHandler<EventArgs> OnRewardedVideoAdLoaded;
	public event EventHandler<NSAPI_AdFailedToLoadEventArgs> OnRewardedVideoAdFailedToLoad;
	public event EventHandler<EventArgs> OnRewardedVideoAdOpening;
	public event EventHandler<EventArgs> OnRewardedVideoAdStarted;
	public event EventHandler<NSAPI_RewardEventArgs> OnRewardedVideoAdRewarded;
	public event EventHandler<EventArgs> OnRewardedVideoAdLeavingApplication;
	public event EventHandler<EventArgs> OnRewardedVideoAdClosed;

	/// <summary>
	/// The banner and interstitial are recreated by each load call, while rewardedVideo holds
	/// AdMob's shared instance.
	/// </summary>
	private BannerView bannerView;
	private InterstitialAd interstitial;
	private RewardBasedVideoAd rewardedVideo;
	public static NSAPI instance;

	void Awake ()
	{
		// Only the first instance claims the static slot; a later copy, from the scene loaded
		// again, is destroyed.
		if (instance == null) {
			instance = this;
			// Counts launches; the rate-us prompt waits for a few.
			PlayerPrefs.SetInt ("alive_count", PlayerPrefs.GetInt ("alive_count", 0) + 1);
			PlayerPrefs.Save ();
		} else {
			Destroy (gameObject);
			return;
		}
		// Keeps the first instance alive across scene loads; later copies return before reaching
		// this line.
		GameObject.DontDestroyOnLoad (gameObject);

	}

	// Update is called once per frame
	public void Update ()
	{
		// On Android the back button arrives as Escape and leads into the exit flow: the rate-us
		// prompt or a Chartboost show.
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyUp (KeyCode.Escape)) {
				onBackKey ();
			}
		}
	}

	//admob
	public void loadBannerAd (NSAPI_AdSize size, NSAPI_AdPosition pos)
	{
		string adUnitId = admob_android_banner_adunit_id;
		AdSize adSize;
		// Any other size value falls back to a standard banner.
		switch (size) {
		case NSAPI_AdSize.banner:
			adSize = AdSize.Banner;
			break;
		case NSAPI_AdSize.smart_banner:
			adSize = AdSize.SmartBanner;
			break;
		default:
			adSize = AdSize.Banner;
			break;
		}
		AdPosition adPosition;
		switch (pos) {
		case NSAPI_AdPosition.top:
			adPosition = AdPosition.Top;
			break;
		case NSAPI_AdPosition.bottom:
			adPosition = AdPosition.Bottom;
			break;
		case NSAPI_AdPosition.top_left:
			adPosition = AdPosition.TopLeft;
			break;
		case NSAPI_AdPosition.top_right:
			adPosition = AdPosition.TopRight;
			break;
		case NSAPI_AdPosition.bottom_left:
			adPosition = AdPosition.BottomLeft;
			break;
		case NSAPI_AdPosition.bottom_right:
			adPosition = AdPosition.BottomRight;
			break;
		case NSAPI_AdPosition.center:
			adPosition = AdPosition.Center;
			break;
		default:
			adPosition = AdPosition.Bottom;
			break;

		}

		// Each call builds a new banner; the one loaded before is destroyed first.
		if (bannerView != null) {
			bannerView.Destroy ();
		}
		bannerView = new BannerView (adUnitId, adSize, adPosition);
		bannerView.OnAdLoaded += HandleBannerOnAdLoaded;
		bannerView.OnAdClosed += HandleBannerOnAdClosed;
		bannerView.OnAdLeavingApplication += HandleBannerOnAdLeavingApplication;
		bannerView.OnAdOpening += HandleBannerOnAdOpending;
		bannerView.OnAdFailedToLoad += HandleBannerOnAdFailedToLoad;

		// The request lists the configured test device and the simulator, so those receive test
		// ads.
		AdRequest request = new AdRequest.Builder ().Build ();
		request.TestDevices.Add (admob_test_device_id);
		request.TestDevices.Add ("SIMULATOR");
		bannerView.LoadAd (request);
	}

	public void showBannerAd ()
	{
		// Needs loadBannerAd to have run first, because bannerView is null until then.
		bannerView.Show ();
	}

	public void hideBannerAd ()
	{
		bannerView.Hide ();
	}

	/// <summary>
	/// Banner handlers print a trace, then pass AdMob's sender and arguments unchanged to any
	/// subscriber.
	/// </summary>
	public void HandleBannerOnAdLoaded (object sender, EventArgs args)
	{
		print ("HandleBannerOnLoaded");
		if (OnBannerAdLoaded != null) {
			OnBannerAdLoaded (sender, args);
		}
	}

	public void HandleBannerOnAdOpending (object sender, EventArgs args)
	{
		print ("HandleBannerOnAdOpending");
		if (OnBannerAdOpening != null) {
			OnBannerAdOpening (sender, args);
		}
	}

	public void HandleBannerOnAdClosed (object sender, EventArgs args)
	{
		print ("HandleBannerOnAdClosed");
		if (OnBannerAdClosed != null) {
			OnBannerAdClosed (sender, args);
		}
	}

	public void HandleBannerOnAdLeavingApplication (object sender, EventArgs args)
	{
		print ("HandleBannerOnAdLeavingApplication");
		if (OnBannerAdLeavingApplication != null) {
			OnBannerAdLeavingApplication (sender, args);
		}
	}

	/// <summary>
	/// Wraps the failure message in NSAPI's args, building the new object only when someone is
	/// listening.
	/// </summary>
	public void HandleBannerOnAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		print ("HandleBannerOnAdFailedToLoad :" + args.Message);
		if (OnBannerAdFailedToLoad != null) {
			NSAPI_AdFailedToLoadEventArgs new_args = new NSAPI_AdFailedToLoadEventArgs ();
			new_args.Message = args.Message;
			OnBannerAdFailedToLoad (sender, new_args);
		}
	}

	public void loadInterstitialAd ()
	{
		string adUnitId = admob_android_interstitial_adunit_id;
		// A new interstitial object is created per load; the one loaded before is destroyed first.
		if (interstitial != null) {
			interstitial.Destroy ();
		}
		interstitial = new InterstitialAd (adUnitId);
		interstitial.OnAdLoaded += HandleInterstitialOnAdLoaded;
		interstitial.OnAdClosed += HandleInterstitialOnAdClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialOnAdLeavingApplication;
		interstitial.OnAdOpening += HandleInterstitialOnAdOpending;
		interstitial.OnAdFailedToLoad += HandleInterstitialOnAdFailedToLoad;
		AdRequest request = new AdRequest.Builder ().Build ();
		request.TestDevices.Add (admob_test_device_id);
		request.TestDevices.Add ("SIMULATOR");
		interstitial.LoadAd (request);
	}

	public void showInterstitialAd ()
	{
		// Returns early if loadInterstitialAd has not yet created an ad.
		if (interstitial == null) {
			return;
		}
		// With both ready and a ratio of 3, a random value of 0.7 gives 2.1 and shows AdMob, while
		// 0.2 gives 0.6 and shows Chartboost.
		if (isRecommendGameReady () && isIntersititalAdReady ()) {
			float val = UnityEngine.Random.value * interstitial_to_recommend_ratio;
			if (val < 1) {
				showRecommendGames ();
			} else {
				interstitial.Show ();
			}
		} else if (isIntersititalAdReady ()) {
			interstitial.Show ();
		}  else if (isRecommendGameReady ()) {
			showRecommendGames ();
		} else {
			Debug.Log("both interstitial and recommend is not ready");
		}
	}

	public bool isIntersititalAdReady ()
	{
		if (interstitial == null) {
			return false;
		}
		return interstitial.IsLoaded ();
	}

	public void HandleInterstitialOnAdLoaded (object sender, EventArgs args)
	{
		print ("HandleInterstitialOnLoaded");
		if (OnInterstitialAdLoaded != null) {
			OnInterstitialAdLoaded (sender, args);
		}
	}

	public void HandleInterstitialOnAdOpending (object sender, EventArgs args)
	{
		print ("HandleInterstitialOnAdOpending");
		if (OnInterstitialAdOpening != null) {
			OnInterstitialAdOpening (sender, args);
		}
	}

	public void HandleInterstitialOnAdClosed (object sender, EventArgs args)
	{
		print ("HandleInterstitialOnAdClosed");
		// Fetches the next interstitial as soon as this one closes, replacing the object that was
		// just shown.
		loadInterstitialAd ();
		if (OnInterstitialAdClosed != null) {
			OnInterstitialAdClosed (sender, args);
		}
	}

	public void HandleInterstitialOnAdLeavingApplication (object sender, EventArgs args)
	{
		print ("HandleInterstitialOnAdLeavingApplication");
		if (OnInterstitialAdLeavingApplication != null) {
			OnInterstitialAdLeavingApplication (sender, args);
		}
	}

	public void HandleInterstitialOnAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		print ("HandleInterstitialOnAdFailedToLoad :" + args.Message);
		if (OnInterstitialAdFailedToLoad != null) {
			NSAPI_AdFailedToLoadEventArgs new_args = new NSAPI_AdFailedToLoadEventArgs ();
			new_args.Message = args.Message;
			OnInterstitialAdFailedToLoad (sender, new_args);
		}
	}

	/// <summary>
	/// Uses AdMob's shared RewardBasedVideoAd; the ad unit id is passed with each load rather than
	/// when the object is built.
	/// </summary>
	public void loadRewardedVideoAd ()
	{
		string adUnitId = admob_android_rewarded_video_adunit_id;
		rewardedVideo = RewardBasedVideoAd.Instance;
		if (!rewardedVideoAd_handler_registered) {
			rewardedVideo.OnAdLoaded += HandleRewardedVideoOnAdLoaded;
			rewardedVideo.OnAdClosed += HandleRewardedVideoOnAdClosed;
			rewardedVideo.OnAdLeavingApplication += HandleRewardedVideoOnAdLeavingApplication;
			rewardedVideo.OnAdOpening += HandleRewardedVideoOnAdOpending;
			rewardedVideo.OnAdFailedToLoad += HandleRewardedVideoOnAdFailedToLoad;
			rewardedVideo.OnAdStarted += HandleRewardedVideoOnAdStarted;
			rewardedVideo.OnAdRewarded += HandleRewardedVideoOnAdRewarded;
			rewardedVideoAd_handler_registered = true;
		}
		AdRequest request = new AdRequest.Builder ().Build ();
		request.TestDevices.Add (admob_test_device_id);
		request.TestDevices.Add ("SIMULATOR");
		rewardedVideo.LoadAd (request, adUnitId);
	}

	public void showRewardedVideoAd ()
	{
		if (rewardedVideo == null) {
			return;
		}
		rewardedVideo.Show ();
	}

	public bool isRewardedVideoAdReady ()
	{
		if (rewardedVideo == null) {
			return false;
		}
		return rewardedVideo.IsLoaded ();
	}

	public void HandleRewardedVideoOnAdLoaded (object sender, EventArgs args)
	{
		print ("HandleRewardedVideoOnLoaded");
		if (OnRewardedVideoAdLoaded != null) {
			OnRewardedVideoAdLoaded (sender, args);
		}
	}

	public void HandleRewardedVideoOnAdOpending (object sender, EventArgs args)
	{
		print ("HandleRewardedVideoOnAdOpending");
		if (OnRewardedVideoAdOpening != null) {
			OnRewardedVideoAdOpening (sender, args);
		}
	}

	public void HandleRewardedVideoOnAdClosed (object sender, EventArgs args)
	{
		print ("HandleRewardedVideoOnAdClosed");
		// Queues the next video as soon as this one closes.
		loadRewardedVideoAd ();
		if (OnRewardedVideoAdClosed != null) {
			OnRewardedVideoAdClosed (sender, args);
		}
	}

	public void HandleRewardedVideoOnAdLeavingApplication (object sender, EventArgs args)
	{
		print ("HandleRewardedVideoOnAdLeavingApplication");
		if (OnRewardedVideoAdLeavingApplication != null) {
			OnRewardedVideoAdLeavingApplication (sender, args);
		}
	}

	public void HandleRewardedVideoOnAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		print ("HandleRewardedVideoOnAdFailedToLoad :" + args.Message);
		if (OnRewardedVideoAdFailedToLoad != null) {
			NSAPI_AdFailedToLoadEventArgs new_args = new NSAPI_AdFailedToLoadEventArgs ();
			new_args.Message = args.Message;
			OnRewardedVideoAdFailedToLoad (sender, new_args);
		}

	}

	public void HandleRewardedVideoOnAdStarted (object sender, EventArgs args)
	{
		print ("HandleRewardedVideoOnAdStarted");
		if (OnRewardedVideoAdStarted != null) {
			OnRewardedVideoAdStarted (sender, args);
		}
	}

	public void HandleRewardedVideoOnAdRewarded (object sender, Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;
		print ("HandleRewardedVideoOnAdRewarded: User rewarded with: " + amount.ToString () + " " + type);
		// Stamps the reward time in epoch seconds; isReadyToShowNextRewardVideo measures the
		// cooldown from this value.
		PlayerPrefs.SetInt ("last_rewarded_video_time", getEpochTime ());
		PlayerPrefs.Save ();
		if (OnRewardedVideoAdRewarded != null) {
			NSAPI_RewardEventArgs new_args = new NSAPI_RewardEventArgs ();
			new_args.Amount = args.Amount;
			new_args.Type = args.Type;
			OnRewardedVideoAdRewarded (sender, new_args);
		}
	}

	private int getLastRewardedVideoTime ()
	{
		return PlayerPrefs.GetInt ("last_rewarded_video_time", 0);
	}

	public bool isReadyToShowNextRewardVideo ()
	{
		int time = getEpochTime ();
		int lastTime = getLastRewardedVideoTime ();

		// The comparison is strict: with 4 hours, a reward 14400 s ago still waits and one 14401 s
		// ago is ready. A time never stored reads as 0, so the first video is ready.
		if ((time - lastTime) > (rewarded_video_hours * 60 * 60)) {
			return true;
		}
		return false;
	}

	public void showRewardVideoWaitDialog ()
	{
		int lastTime = getLastRewardedVideoTime ();
		int nextTime = lastTime + (rewarded_video_hours * 60 * 60);
		int waitTime = nextTime - getEpochTime ();
		// Integer division rounds down, so 359 seconds left shows as 5 minutes.
		string msg = "Please wait for " + waitTime / 60 + " minutes for next video";
		showOkDialog (msg);
	}

	//Util
	public int getEpochTime ()
	{
		DateTime epochStart = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// Seconds since the Unix epoch, truncated to int so the value fits PlayerPrefs.SetInt.
		int epochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
		return epochTime;
	}

	public void sendStat (string event_name)
	{
		FirebaseAnalytics.LogEvent (event_name);
	}

	public void sendStatString (string event_name, string key, string value)
	{
		FirebaseAnalytics.LogEvent (event_name, key, value);
	}

	public void sendStatInt (string event_name, string key, int value)
	{
		FirebaseAnalytics.LogEvent (event_name, key, value);
	}

	public void openUrl (string url)
	{
		// Null or empty urls are ignored.
		if (!string.IsNullOrEmpty (url)) {
			Application.OpenURL (url);
		}
	}

	//logical
	public void rateUs ()
	{
		// The app is marked as rated before the store opens, so the rate-us prompt does not come
		// back.
		string url = "market://details?id=" + android_package_name;
		sendStat ("rateus");
		setRated ();
		openUrl (url);
	}

	/// <summary>
	/// Exit flow: the rate-us panel when it is due, otherwise a Chartboost show, which does nothing
	/// if no ad is cached or the gap has not passed.
	/// </summary>
	public void onExitGame ()
	{
		if (shouldShowRateUsDialog ()) {
			showRateUsDialog ();

		} else {
			showRecommendGames ();
		}
	}

	public void onBackKey ()
	{
		print ("onBackKey");
		onExitGame ();
	}

	private void setRated ()
	{
		PlayerPrefs.SetInt ("rated", 1);
		PlayerPrefs.Save ();
	}

	private bool getRated ()
	{
		int rated = PlayerPrefs.GetInt ("rated", 0);
		if (rated == 1) {
			return true;
		}
		return false;
	}

	private bool shouldShowRateUsDialog ()
	{
		bool rate = getRated ();
		if (rate == true) {
			return false;
		}
		int alive_count = PlayerPrefs.GetInt ("alive_count", 0);
		// The prompt needs more than two launches: alive_count reaches 3 on the third Awake that
		// claims the instance.
		if (alive_count > 2) {
			return true;
		}
		return false;
	}



	/// <summary>
	/// Only logs the event.
	/// </summary>
	public void showMoreGames ()
	{
		sendStat ("showMoreGames");
	}

	//chartboost
	public void loadRecommendGames ()
	{
		// Caches a Chartboost interstitial at the HomeScreen location, the same location that
		// isRecommendGameReady and showRecommendGames check.
		Chartboost.cacheInterstitial (CBLocation.HomeScreen);
		
	}

	public bool isRecommendGameReady ()
	{
		if (!Chartboost.hasInterstitial (CBLocation.HomeScreen)) {
			return false;
		}
		
		int time = getEpochTime ();
		int lastTime = PlayerPrefs.GetInt ("last_show_recommend_time", 0);
		
		// With recommend_min at 1, a show 60 s ago still blocks and one 61 s ago passes. With no
		// stored time the value is 0, so the first check passes.
		if ((time - lastTime) > (recommend_min * 60)) {
			return true;
		} else {
			Debug.Log ("last recommend less than " + recommend_min + " minutes");
			return false;
		}
		
	}

	public void showRecommendGames ()
	{
		// The stat is sent on every call, even when nothing is shown.
		sendStat ("showRecommend");
		if (isRecommendGameReady ()) {
			Chartboost.showInterstitial (CBLocation.HomeScreen);
			
			// The time is stamped only after an actual show, which starts the recommend_min gap.
			int time = getEpochTime ();
			PlayerPrefs.SetInt ("last_show_recommend_time", time);
			PlayerPrefs.Save ();
		}
			
	}



	public void showRateUsDialog ()
	{
		// Do nothing when no panel is assigned.
		if (rateUsPanel != null) {
			rateUsPanel.SetActive (true);
		}
	}

	public void hideRateUsDialog ()
	{
		if (rateUsPanel != null) {
			rateUsPanel.SetActive (false);
		}
		
	}
	
	/// <summary>
	/// Sets the message before activating the panel; okDialogConfirm hides it again.
	/// </summary>
	public void showOkDialog(string msg){
		
		okDialogText.text = msg;
		okDialog.SetActive (true);
	}


	public void okDialogConfirm(){
		okDialog.SetActive (false);
	}

}
