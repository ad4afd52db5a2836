using UnityEngine;

public class GameController : Singleton<GameController>
{

	BarMove[] easyBarsList, normalBarsList;
	float distance;
	int hardLevel = 1;

	public float distanceCheck = 1f;
	public Transform checkPoint;

	[Space]
	public float distanceFactor = 1f;

	public GameObject easyBars;

	public GameObject normalBars;

	GameController ()
	{
	}

	public int HardLevel {
		get {
			return hardLevel;
		}
	}

	public bool GameOver { get; set; }

	void Start ()
	{
		// The banner must load before it is shown, since showBannerAd uses the view created here.
		NSAPI.instance.loadBannerAd (NSAPI_AdSize.smart_banner, NSAPI_AdPosition.bottom);
		NSAPI.instance.showBannerAd ();
		NSAPI.instance.loadInterstitialAd ();
		NSAPI.instance.loadRewardedVideoAd ();
		NSAPI.instance.loadRecommendGames ();
		
		// The game starts paused until the play button (UIManager.PlayBtn_Onclick) sets timeScale back.
		Time.timeScale = 0;		
		NSAPI.instance.sendStat("start_game");
		// Passing true also collects inactive bars, which the pool needs because most start
		// inactive.
		easyBarsList = easyBars.GetComponentsInChildren<BarMove> (true);
		normalBarsList = normalBars.GetComponentsInChildren<BarMove> (true);

		Vector2 minScreenBounds = Camera.main.ScreenToWorldPoint (Vector3.zero);
		// The checkpoint sits at the right screen edge; x of the bottom-left world point, negated.
		checkPoint.localPosition = new Vector3 (-minScreenBounds.x, checkPoint.localPosition.y, 0);
	}

	void Update ()
	{
		if (!GameOver) {
			distance += Time.deltaTime * distanceFactor;
			UIManager.Instance.UpdateDistance (Mathf.Round (distance));

			if (distance >= 100 && distance < 150) {
				hardLevel = 2;
			} else if (distance >= 150 && distance < 200) {
				// The factor grows once, on entering level 3.
				if (hardLevel < 3)
					distanceFactor += 1;
				hardLevel = 3;
			} else if (distance >= 200) {
				hardLevel = 4;
			}
		}
	}

	public void SpawnBar ()
	{
		//SPAWN BARRIER

		BarMove[] barArray = null;

		// Level 1 uses easy bars, every later level uses normal bars.
		if(hardLevel == 1)
			barArray = easyBarsList;
		else if(hardLevel >= 2)
			barArray = normalBarsList;

		//generate random bar that isn't currently active
		int barIndex = Random.Range (0, barArray.Length);

		// If the pick is busy, try one neighbour; if that is busy too, or a pool of one has none,
		// nothing spawns this time.
		if (barArray [barIndex].gameObject.activeInHierarchy) {
			if (barIndex + 1 == barArray.Length) {
				if (barIndex == 0 || barArray [barIndex - 1].gameObject.activeInHierarchy)
					return;
				barArray [barIndex - 1].gameObject.SetActive (true);

			} else {
				if (barArray [barIndex + 1].gameObject.activeInHierarchy)
					return;
				barArray [barIndex + 1].gameObject.SetActive (true);
			}
		} else {
			barArray [barIndex].gameObject.SetActive (true);
		}
	}
}
