using UnityEngine;
using Xunit;

public class GameTests
{
	[Fact]
	public void StartPutsTheCheckpointAtTheRightScreenEdge ()
	{
		StubEngine.Reset ();
		new GameObject ("Main Camera").AddComponent<Camera> ();
		new GameObject ("NSAPI").AddComponent<NSAPI> ();
		new GameObject ("UI").AddComponent<UIManager> ().distanceText = new GameObject ("Distance").AddComponent<UnityEngine.UI.Text> ();
		GameController game = new GameObject ("GameController").AddComponent<GameController> ();
		game.checkPoint = new GameObject ("CheckPoint").transform;
		game.easyBars = new GameObject ("EasyBars");
		game.normalBars = new GameObject ("NormalBars");
		StubEngine.Frame (0);
		Assert.Equal (5 * 1280f / 720, game.checkPoint.localPosition.x, 3);
	}
}
