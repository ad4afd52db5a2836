using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The jobs of shared/JOBS.md, run from the example host's start with its clicks, keys and frames.
/// </summary>
public class JobTests
{
	const float frame = 1f / 60;
	// The example camera's right edge: orthographic size 5 at 1280 by 720 pixels.
	const float rightEdge = 5 * 1280f / 720;

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every one; PlayerPrefs is not
	/// engine state, so it is emptied separately from Reset.
	/// </summary>
	public JobTests ()
	{
		StubEngine.Reset ();
		PlayerPrefs.DeleteAll ();
		Host.Start ();
	}

	static NSAPI Api {
		get { return NSAPI.instance; }
	}

	static string Output (Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter ();
		Console.SetOut (output);
		try {
			action ();
		} finally {
			Console.SetOut (console);
		}
		return output.ToString ();
	}

	static float X (string name)
	{
		// Find only sees active objects, so an inactive name here throws NullReferenceException
		// instead of giving a position.
		return GameObject.Find (name).transform.localPosition.x;
	}

	static bool Active (string name)
	{
		return GameObject.Find (name) != null;
	}

	static void Play ()
	{
		// The first click loads the Game scene, which starts paused; the second sets
		// Time.timeScale back to 1 through the HUD.
		Host.Click ("Title", "PlayBtn_Onclick");
		Host.Click ("UI", "PlayBtn_Onclick");
	}

	// Title scene

	[Fact]
	public void TitleShowsTheSavedSoundSetting ()
	{
		Assert.Contains ("Title x=0.00 music playing\nSoundButton x=0.00 image=soundOn", Host.Show ());
		// Prefs survive StubEngine.Reset, so the restart reads the saved 0.
		PlayerPrefs.SetInt ("Sound", 0);
		StubEngine.Reset ();
		Host.Start ();
		Assert.Contains ("Title x=0.00 music stopped\nSoundButton x=0.00 image=soundOff", Host.Show ());
	}

	[Fact]
	public void SoundSwitchFlipsSpriteSettingAndMusic ()
	{
		Host.Click ("Title", "SoundOnOff");
		Assert.Contains ("music stopped\nSoundButton x=0.00 image=soundOff", Host.Show ());
		Assert.Equal (0, PlayerPrefs.GetInt ("Sound"));
		Host.Click ("Title", "SoundOnOff");
		Assert.Contains ("music playing\nSoundButton x=0.00 image=soundOn", Host.Show ());
		Assert.Equal (1, PlayerPrefs.GetInt ("Sound"));
	}

	[Fact]
	public void PlayLoadsTheGameAndKeepsNSAPI ()
	{
		NSAPI api = Api;
		Host.Click ("Title", "PlayBtn_Onclick");
		Assert.False (Active ("Title"));
		Assert.True (Active ("GameController"));
		// The NSAPI found after the load must hold the very script instance seen on the title.
		Assert.Same (api, GameObject.Find ("NSAPI").GetComponent<NSAPI> ());
		// The title loaded again brings its own NSAPI, which gives way: the back key is handled once.
		SceneManager.LoadScene ("Title");
		StubEngine.ReleaseKey (KeyCode.Escape);
		Assert.Equal ("onBackKey\nEvent: showRecommend\nCross-promotion shown at Home Screen\n", Output (() => Host.Run (frame)));
	}

	// Game scene

	[Fact]
	public void GameStartLoadsTheAdsAndWaitsPausedWithTheCheckpointAtTheRightEdge ()
	{
		string output = Output (() => Host.Click ("Title", "PlayBtn_Onclick"));
		Assert.Contains ("HandleBannerOnLoaded\nBanner shown: SmartBanner at Bottom", output);
		Assert.Contains ("Event: start_game", output);
		Assert.True (Api.isIntersititalAdReady () && Api.isRewardedVideoAdReady () && Api.isRecommendGameReady ());
		Assert.Equal (0, Time.timeScale);
		// rightEdge is 5 × 1280 / 720 ≈ 8.889, matched to 3 decimals.
		Assert.Equal (rightEdge, X ("CheckPoint"), 3);
	}

	[Fact]
	public void NothingMovesUntilPlayIsTappedNorAfterGameOver ()
	{
		Host.Click ("Title", "PlayBtn_Onclick");
		Host.Run (1);
		// Before the HUD's play click timeScale is 0, so deltaTime is 0 and a second of frames
		// leaves the cloud at -4.
		Assert.Equal (-4, X ("Cloud1"));
		Host.Click ("UI", "PlayBtn_Onclick");
		Host.Run (1);
		// One second of 60 frames takes the cloud at speed 0.5 from -4 to -4.5, Background1 from
		// -8 to -9, and EasyBar1 at speed 3 from 0 to -3.
		Assert.Equal (-4.5f, X ("Cloud1"), 3);
		Assert.Equal (-9, X ("Background1"), 3);
		Assert.Equal (-3, X ("EasyBar1"), 3);
		Assert.Contains ("Distance x=0.00 text=1", Host.Show ());
		GameController.Instance.GameOver = true;
		string screen = Host.Show ();
		Host.Run (1);
		Assert.Equal (screen, Host.Show ());
	}

	[Fact]
	public void DistanceLevelsAndWhatTheyChange ()
	{
		Play ();
		GameController game = GameController.Instance;
		// The factor is raised to 60 so that, with the thresholds asserted below, levels 2 to 4
		// are reached within the 300-frame cap.
		game.distanceFactor = 60;
		int[] firstAtLevel = new int[5];
		for (int frames = 0; frames < 300 && game.HardLevel < 4; frames++) {
			int level = game.HardLevel;
			float factor = game.distanceFactor;
			Host.Run (frame);
			if (game.HardLevel != level) {
				firstAtLevel [game.HardLevel] = int.Parse (GameObject.Find ("Distance").GetComponent<UnityEngine.UI.Text> ().text);
			}
			// The factor must grow by exactly 1 on the frame that level 3 is reached, and stay as
			// it was on every other frame.
			Assert.Equal (level < 3 && game.HardLevel == 3 ? factor + 1 : factor, game.distanceFactor);
		}
		Assert.Equal (100, firstAtLevel [2]);
		Assert.Equal (150, firstAtLevel [3]);
		Assert.InRange (firstAtLevel [4], 200, 205);

		// From level 3 bars move 2 faster; from level 4 a reused bar's obstacles are switched on.
		BarMove bar = game.normalBars.GetComponentsInChildren<BarMove> (true) [0];
		// Reused: it may have been spawned during level 3.
		bar.gameObject.SetActive (false);
		// While the bar is off, its obstacle is switched off, so only the bar's coming back (which
		// wakes its scripts in the stub) can switch it on again.
		bar.obstacles [0].SetActive (false);
		bar.gameObject.SetActive (true);
		float x = bar.transform.localPosition.x;
		Host.Run (frame);
		// One frame at speed 3 + 2 = 5 moves the bar 5 × 1/60 ≈ 0.0833.
		Assert.Equal (5 * frame, x - bar.transform.localPosition.x, 4);
		Assert.True (bar.obstacles [0].activeSelf);
	}

	[Fact]
	public void BarsRunEnterAtTheRightAndTurnOffPastTheLeft ()
	{
		Play ();
		Host.Run (0.2f);
		// After 0.2 s (12 frames) only the first easy bar is active.
		Assert.Single (GameController.Instance.easyBars.GetComponentsInChildren<BarMove> ());
		Host.Run (frame);
		BarMove[] bars = GameController.Instance.easyBars.GetComponentsInChildren<BarMove> ();
		// A new bar enters at rightEdge + 1 ≈ 9.889, or at 9.889 − 3/60 ≈ 9.839 if it already
		// moved this frame, hence the range below.
		Assert.Equal (2, bars.Length);
		// Entered at the right edge, and moved this frame or not, as it came after the first bar or not.
		Assert.InRange (bars [1].transform.localPosition.x, 9.83f, 9.89f);
		Host.Run (3.2f);
		// EasyBar1, starting at 0 at speed 3, is at about -10.25 after these 205 frames and still
		// on; 6 frames later, at about -10.55, it is off.
		Assert.True (Active ("EasyBar1"));
		Host.Run (0.1f);
		Assert.False (Active ("EasyBar1"));
		// Each bar asks once: the second has not yet come to ask.
		Assert.Single (GameController.Instance.easyBars.GetComponentsInChildren<BarMove> ());
		Assert.Empty (GameController.Instance.normalBars.GetComponentsInChildren<BarMove> ());
	}

	[Fact]
	public void SpawnBarTakesAnIdleBarFromTheLevelsPoolOrOneNeighbour ()
	{
		Play ();
		GameController game = GameController.Instance;
		BarMove[] easy = game.easyBars.GetComponentsInChildren<BarMove> (true);
		// For 400 rounds, this resets the easy bars to the busy pattern, calls SpawnBar, and
		// counts for each idle bar the rounds in which it came on.
		Func<bool[], int[]> spawnedEach = busy => {
			int[] spawned = new int[easy.Length];
			for (int i = 0; i < 400; i++) {
				for (int b = 0; b < easy.Length; b++) {
					easy [b].gameObject.SetActive (busy [b]);
				}
				game.SpawnBar ();
				for (int b = 0; b < easy.Length; b++) {
					spawned [b] += easy [b].gameObject.activeSelf && !busy [b] ? 1 : 0;
				}
			}
			return spawned;
		};
		// Every bar of the pool, the last too, gets its turn.
		Assert.All (spawnedEach (new[] { false, false, false, false }), count => Assert.InRange (count, 50, 150));
		// An idle third bar is reached from the second and the last too (3 picks in 4)...
		Assert.InRange (spawnedEach (new[] { true, true, false, true }) [2], 250, 350);
		// ...but an idle first bar only from itself: a busy pick with a busy neighbour spawns nothing.
		Assert.InRange (spawnedEach (new[] { false, true, true, true }) [0], 50, 150);

		// From level 2 the normal pool is used.
		game.distanceFactor = 100 / frame;
		// With the factor at 100 / frame, this one frame takes the distance to level 2's 100.
		Host.Run (frame);
		easy.ToList ().ForEach (bar => bar.gameObject.SetActive (false));
		game.SpawnBar ();
		Assert.Empty (game.easyBars.GetComponentsInChildren<BarMove> ());
		Assert.Single (game.normalBars.GetComponentsInChildren<BarMove> ());
	}

	[Fact]
	public void BackgroundKeepsItsOvershootAndCloudsComeBackAtTheRightEdge ()
	{
		Play ();
		Host.Run (5);
		// Five seconds at 1 a second take Background1 from -8 to -13; it has come back 24 further
		// right (three tiles of 8), keeping its overshoot: -13 + 24 = 11, still 8 ahead of
		// Background3 at 3.
		Assert.Equal (11, X ("Background1"), 3);
		Assert.Equal (8, X ("Background1") - X ("Background3"), 3);
		Host.Run (6.9f);
		// Cloud1 is expected at rightEdge + 1, less seven frames of movement at 0.5 a second since
		// it came back.
		Assert.Equal (rightEdge + 1 - 0.5f * 7 * frame, X ("Cloud1"), 3);
	}

	// NSAPI

	[Fact]
	public void BannerLoadsEachSizeAndPositionAndHandsOnItsEvents ()
	{
		int events = 0;
		string failed = null;
		Api.OnBannerAdLoaded += (sender, args) => events++;
		Api.OnBannerAdOpening += (sender, args) => events++;
		Api.OnBannerAdClosed += (sender, args) => events++;
		Api.OnBannerAdLeavingApplication += (sender, args) => events++;
		Api.OnBannerAdFailedToLoad += (sender, args) => failed = args.Message;
		// This splits a name at underscores and capitalises each word, so bottom_left gives
		// BottomLeft.
		Func<Enum, string> unityName = value => string.Concat (value.ToString ().Split ('_').Select (word => char.ToUpper (word [0]) + word.Substring (1)));
		foreach (NSAPI_AdSize size in Enum.GetValues (typeof (NSAPI_AdSize))) {
			foreach (NSAPI_AdPosition position in Enum.GetValues (typeof (NSAPI_AdPosition))) {
				Api.loadBannerAd (size, position);
				Assert.Equal ("Banner shown: " + unityName (size) + " at " + unityName (position) + "\nBanner hidden\n", Output (() => {
					Api.showBannerAd ();
					Api.hideBannerAd ();
				}));
			}
		}
		// 14 is one loaded event per size and position pair; the stub's banner raises no other
		// event.
		Assert.Equal (14, events);
		Api.HandleBannerOnAdOpending (null, EventArgs.Empty);
		Api.HandleBannerOnAdClosed (null, EventArgs.Empty);
		Api.HandleBannerOnAdLeavingApplication (null, EventArgs.Empty);
		// Calling the three handlers directly hands on one event each, so 14 + 3 = 17.
		Assert.Equal (17, events);
		// Loading again destroys the banner loaded before.
		Assert.Equal ("BannerView destroyed\nHandleBannerOnLoaded\n", Output (() => Api.loadBannerAd (NSAPI_AdSize.banner, NSAPI_AdPosition.top)));
		Api.admob_android_banner_adunit_id = "";
		Api.loadBannerAd (NSAPI_AdSize.banner, NSAPI_AdPosition.top);
		Assert.Equal ("No ad unit id", failed);
	}

	[Fact]
	public void InterstitialOrCrossPromotionIsShownByReadinessAndRatio ()
	{
		int closed = 0;
		Api.OnInterstitialAdClosed += (sender, args) => closed++;
		Api.loadInterstitialAd ();
		Api.loadRecommendGames ();
		Api.interstitial_to_recommend_ratio = 1;
		// With a ratio of 1 and both ads ready, the cross-promotion is shown and the interstitial
		// is not, so no close event comes.
		Assert.Contains ("Cross-promotion shown", Output (Api.showInterstitialAd));
		Assert.Equal (0, closed);

		Api.interstitial_to_recommend_ratio = int.MaxValue;
		Api.loadRecommendGames ();
		// Time 0 puts the last cross-promotion long past, and the ratio now picks the
		// interstitial, which is destroyed after closing and loaded again.
		PlayerPrefs.SetInt ("last_show_recommend_time", 0);
		Assert.Contains ("HandleInterstitialOnAdOpending\nHandleInterstitialOnAdClosed\nInterstitialAd destroyed\nHandleInterstitialOnLoaded", Output (Api.showInterstitialAd));
		Assert.Equal (1, closed);

		Api.admob_android_interstitial_adunit_id = "";
		Api.loadInterstitialAd ();
		Assert.False (Api.isIntersititalAdReady ());
		// With the interstitial failed, the cross-promotion cached above is shown; a second call
		// finds neither ad ready.
		Assert.Contains ("Cross-promotion shown", Output (Api.showInterstitialAd));
		Assert.Contains ("both interstitial and recommend is not ready", Output (Api.showInterstitialAd));
	}

	[Fact]
	public void RewardedVideoRewardsOnceAndKeepsItsCooldown ()
	{
		NSAPI_RewardEventArgs reward = null;
		int rewards = 0;
		Api.OnRewardedVideoAdRewarded += (sender, args) => {
			reward = args;
			rewards++;
		};
		Assert.True (Api.isReadyToShowNextRewardVideo ());
		Api.loadRewardedVideoAd ();
		Api.loadRewardedVideoAd ();
		// Loaded twice and shown once, the video must give exactly one reward, be ready again, and
		// save its show time within a second of now, which starts the cooldown.
		Api.showRewardedVideoAd ();
		Assert.Equal (1, rewards);
		Assert.True (reward.Amount > 0 && reward.Type != null);
		Assert.True (Api.isRewardedVideoAdReady ());
		Assert.InRange (Api.getEpochTime () - PlayerPrefs.GetInt ("last_rewarded_video_time"), 0, 1);
		Assert.False (Api.isReadyToShowNextRewardVideo ());

		// A last video 4 h − 3599 s ago leaves 3599 s of the four-hour wait, shown as 59 minutes;
		// one second past four hours, it is ready.
		PlayerPrefs.SetInt ("last_rewarded_video_time", Api.getEpochTime () - 4 * 3600 + 3599);
		Api.showRewardVideoWaitDialog ();
		Assert.Contains ("OkDialogText x=0.00 text=Please wait for 59 minutes for next video", Host.Show ());
		PlayerPrefs.SetInt ("last_rewarded_video_time", Api.getEpochTime () - 4 * 3600 - 1);
		Assert.True (Api.isReadyToShowNextRewardVideo ());
	}

	[Fact]
	public void AnalyticsEventsAreSent ()
	{
		Assert.Equal ("Event: a\nEvent: b key=value\nEvent: c key=3\n", Output (() => {
			Api.sendStat ("a");
			Api.sendStatString ("b", "key", "value");
			Api.sendStatInt ("c", "key", 3);
		}));
	}

	[Fact]
	public void RateUsMarksRatedAndOpensTheStorePage ()
	{
		Host.Click ("NSAPI", "showRateUsDialog");
		Assert.True (Active ("RateUsPanel"));
		string output = Output (() => Host.Click ("NSAPI", "rateUs"));
		Assert.Equal ("Event: rateus\nOpenURL: market://details?id=" + Api.android_package_name + "\n", output);
		Assert.Equal (1, PlayerPrefs.GetInt ("rated"));
		Host.Click ("NSAPI", "hideRateUsDialog");
		Assert.False (Active ("RateUsPanel"));
	}

	[Fact]
	public void BackKeyShowsRateUsFromTheThirdLaunchUntilRated ()
	{
		Host.Click ("Title", "PlayBtn_Onclick");
		StubEngine.ReleaseKey (KeyCode.Escape);
		Assert.Contains ("onBackKey\nEvent: showRecommend", Output (() => Host.Run (frame)));
		Assert.False (Active ("RateUsPanel"));
		// Prefs survive Reset, so two restarts make this the third launch.
		for (int launch = 2; launch <= 3; launch++) {
			StubEngine.Reset ();
			Host.Start ();
		}
		StubEngine.ReleaseKey (KeyCode.Escape);
		Host.Run (frame);
		Assert.True (Active ("RateUsPanel"));
		Host.Click ("NSAPI", "rateUs");
		Host.Click ("NSAPI", "hideRateUsDialog");
		StubEngine.ReleaseKey (KeyCode.Escape);
		Host.Run (frame);
		Assert.False (Active ("RateUsPanel"));
	}

	[Fact]
	public void CrossPromotionNeedsACachedAdAndItsWait ()
	{
		Api.loadRecommendGames ();
		Assert.True (Api.isRecommendGameReady ());
		Assert.Equal ("Event: showRecommend\nCross-promotion shown at Home Screen\n", Output (Api.showRecommendGames));
		PlayerPrefs.SetInt ("last_show_recommend_time", 0);
		// Showing used up the cached ad, so it is not ready even with the wait long over.
		Assert.False (Api.isRecommendGameReady ());
		Api.loadRecommendGames ();
		// 59 s since the last show is under the one-minute wait; 61 s is past it.
		PlayerPrefs.SetInt ("last_show_recommend_time", Api.getEpochTime () - 59);
		Assert.False (Api.isRecommendGameReady ());
		Assert.Equal ("Event: showRecommend\nlast recommend less than 1 minutes\n", Output (Api.showRecommendGames));
		PlayerPrefs.SetInt ("last_show_recommend_time", Api.getEpochTime () - 61);
		Assert.True (Api.isRecommendGameReady ());
		Assert.Equal ("Event: showMoreGames\n", Output (Api.showMoreGames));
	}

	[Fact]
	public void OkDialogAndLinks ()
	{
		Host.Click ("NSAPI", "showOkDialog", "Hello");
		Assert.Contains ("OkDialog x=0.00\nOkDialogText x=0.00 text=Hello", Host.Show ());
		Host.Click ("NSAPI", "okDialogConfirm");
		Assert.False (Active ("OkDialog"));
		Assert.Equal ("OpenURL: https://example.org\n", Output (() => Api.openUrl ("https://example.org")));
		Assert.Equal ("", Output (() => Api.openUrl ("")));
	}
}
