// One short test for each thing the game does, through the scene that the example builds and the
// stand-in's frame loop. They share the engine's static state, so they run one at a time.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
	/// <summary>
	/// After 61 frames the players are halfway home, and after 121 frames they are at their spawn
	/// points (see the first test).
	/// </summary>
	private const int Glide = 121;
	private readonly StringWriter log = new StringWriter();
	private readonly MatchController match;
	private readonly GameObject player1;
	private readonly GameObject player2;

	/// <summary>The first point has started and both players have glided to their spawn points.</summary>
	public JobTests() {
		// Engine.Log writes to the console, so capturing it lets Printed count the sounds and
		// animations. Each test's constructor replaces the shared writer.
		System.Console.SetOut(log);
		// A fixed seed makes the random draws the same on every run.
		Random.seed = 1;
		match = Arena.Build();
		Engine.Run(Glide);
		player1 = GameObject.Find("player1");
		player2 = GameObject.Find("player2");
	}

	private static GameObject Ball() {
		return GameObject.FindWithTag("ball");
	}

	/// <summary>
	/// ElementAt throws if a side has fewer gates of that type. There are two Block gates per side,
	/// so nth can only be 0 or 1 for Block.
	/// </summary>
	private static GameObject Gate(GameObject[] gates, GateController.Type type, int nth = 0) {
		return gates.Where(g => g.GetComponent<GateController>().type == type).ElementAt(nth);
	}

	/// <summary>
	/// The extra frame lets Physics see the new overlap. Bodies move before overlaps are checked,
	/// so a moving object ends up a little past the point it was put.
	/// </summary>
	private static void Put(GameObject g, Vector3 at) {
		g.transform.position = at;
		Engine.Run(1);
	}

	private int Printed(string text) {
		// Logged lines begin with the game time, so they are matched by their ending. A bare
		// "fireSound" matches either player.
		return log.ToString().Split('\n').Count(line => line.EndsWith(text));
	}

	private static void Near(Vector2 expected, Vector2 actual) {
		Assert.True(Vector2.Distance(expected, actual) < 1e-3, $"({actual.x}, {actual.y}) is not ({expected.x}, {expected.y})");
	}

	private GameObject Catch() {
		GameObject ball = Ball();
		// At 0.9 units the ball is inside the force field (less than 1.05) but outside the
		// player's own box (less than 0.75).
		Put(ball, player1.transform.position + new Vector3(0.9f, 0, 0));
		return ball;
	}

	[Fact]
	public void PointStartAssignsGatesSpawnsBallAndGlidesPlayersHome() {
		// This build resets the scene made by the constructor, so the players are looked up again
		// rather than taken from the fields.
		MatchController fresh = Arena.Build();
		Engine.Run(61);
		foreach (GameObject[] gates in new[] { fresh.gatesPlayer1, fresh.gatesPlayer2 }) {
			// OrderBy sorts by the enum's declared order, and each side must get one Win, one
			// Portal and two Block gates.
			Assert.Equal(new[] { GateController.Type.Win, GateController.Type.Portal, GateController.Type.Block, GateController.Type.Block },
				gates.Select(g => g.GetComponent<GateController>().type).OrderBy(t => t));
		}
		Near(Vector2.zero, Ball().transform.position);
		// (-3.5, -1.5) is halfway from (-2, -3) to (-5, 0).
		Near(new Vector2(-3.5f, -1.5f), GameObject.Find("player1").transform.position);
		Engine.Run(60);
		Near(new Vector2(-5, 0), GameObject.Find("player1").transform.position);
		Near(new Vector2(5, 0), GameObject.Find("player2").transform.position);
	}

	[Fact]
	public void AxesMovePlayersOnlyOnceTheyHaveGlided() {
		Arena.Build();
		// The axes are held from the very first frame, yet the players still arrive exactly home,
		// so input is ignored during the glide.
		Input.SetAxis("Horizontal1", 1);
		Input.SetAxis("Vertical2", -1);
		Engine.Run(Glide);
		Near(new Vector2(-5, 0), GameObject.Find("player1").transform.position);
		Near(new Vector2(5, 0), GameObject.Find("player2").transform.position);
		Engine.Run(10);
		Assert.True(GameObject.Find("player1").transform.position.x > -4.9f);
		Assert.True(GameObject.Find("player2").transform.position.y < -0.1f);

		// Spawn points where the glide's last step rounds a hair off the goal.
		Arena.Build();
		GameObject.Find("spawnPointPlayer1").transform.position = new Vector3(-5, 0.1f, 0);
		GameObject.Find("spawnPointPlayer2").transform.position = new Vector3(5, 0.1f, 0);
		Engine.Run(Glide);
		Input.SetAxis("Horizontal1", 1);
		Input.SetAxis("Vertical2", -1);
		Engine.Run(10);
		Assert.True(GameObject.Find("player1").transform.position.x > -4.9f);
		Assert.True(GameObject.Find("player2").transform.position.y < 0);
	}

	[Fact]
	public void ForceFieldCatchesBallWhichCirclesHalfALapASecond() {
		GameObject ball = Catch();
		Assert.Same(player1.transform, ball.transform.parent);
		Vector2 offset = ball.transform.position - player1.transform.position;
		Near(new Vector2(0.5f, 0), offset);
		// 60 frames is one second; half a lap brings the ball to the opposite side, which negates
		// its offset.
		Engine.Run(60);
		Near(-offset, ball.transform.position - player1.transform.position);
	}

	[Fact]
	public void Fire1ShootsHeldBallAwayWithRecoilAndDoesNothingWithoutIt() {
		GameObject ball = Catch();
		Engine.Run(20);
		Input.SetButton("Fire1", true);
		Engine.Run(1);
		Vector2 away = (ball.transform.position - player1.transform.position).normalized;
		Assert.Null(ball.transform.parent);
		// The shot gives the ball 20 units per second away from the player and pushes the player
		// back at 10.
		Near(away * 20, ball.rigidbody2D.velocity);
		Near(-away * 10, player1.rigidbody2D.velocity);
		Assert.Equal(1, Printed("player1 plays fireSound"));
		Input.SetButton("Fire1", false);
		Engine.Run(1);
		// Pressing again with no ball held must play no second sound.
		Input.SetButton("Fire1", true);
		Engine.Run(1);
		Assert.Equal(1, Printed("fireSound"));
	}

	[Fact]
	public void FreeBallInScoringGateScoresForTheRivalAndStartsNextPoint() {
		GameObject ball = Ball();
		GameObject win = Gate(match.gatesPlayer1, GateController.Type.Win);
		// A ball still parented to a player counts as held, and a held ball in the rival's win
		// gate lights nothing.
		ball.transform.parent = player1.transform;
		Put(ball, win.transform.position);
		Engine.Run(1);
		Assert.Equal(0, Program.Lit(match.lightsPlayer2));

		ball.transform.parent = null;
		// This power-up checks that scoring a point clears any power-ups left in the field.
		Object.Instantiate(match.stunPowerUp, new Vector3(0, 5, 0), Quaternion.identity);
		Put(ball, win.transform.position);
		Assert.True(match.lightsPlayer2[0].GetComponent<SpriteRenderer>().enabled);
		Assert.Equal((0, 1), (Program.Lit(match.lightsPlayer1), Program.Lit(match.lightsPlayer2)));
		Assert.Equal(1, Printed("player2 animation win on"));
		Assert.Equal(1, Printed("player1 animation lose on"));
		Assert.Equal(1, Printed("match plays scoreSound"));
		Assert.Null(Ball());
		Assert.Null(GameObject.FindWithTag("powerUp"));
		// The next ball must not be back 111 frames after the scoring frame, but must be back by
		// 121.
		Engine.Run(110);
		Assert.Null(Ball());
		Engine.Run(10);
		Near(Vector2.zero, Ball().transform.position);
	}

	[Fact]
	public void TenthPointTurnsAllLightsOffAfterThreeSecondsAndStartsAgain() {
		for (int point = 1; point <= 10; point++) {
			Put(Ball(), Gate(match.gatesPlayer1, GateController.Type.Win).transform.position);
			// After points one to nine, waiting one glide brings the next ball. After the tenth,
			// the lights and ball are checked at 170 frames and again at 185.
			Engine.Run(point < 10 ? Glide : 170);
		}
		Assert.Equal(10, Program.Lit(match.lightsPlayer2));
		Assert.Null(Ball());
		Engine.Run(15);
		Assert.Equal((0, 0), (Program.Lit(match.lightsPlayer1), Program.Lit(match.lightsPlayer2)));
		Near(Vector2.zero, Ball().transform.position);
	}

	[Fact]
	public void PortalSendsBallOutOfTheOtherSidesPortal() {
		GameObject exitGate = Gate(match.gatesPlayer2, GateController.Type.Portal);
		Put(Ball(), Gate(match.gatesPlayer1, GateController.Type.Portal).transform.position);
		Transform exit = exitGate.transform.FindChild("gateSpawnPoint");
		Near(exit.position, Ball().transform.position);
		// A portal throws the ball out at 25 times the one-unit spawn offset: for player 2's gates
		// at x = 10 that is (-25, 0).
		Near((Vector2)(exit.position - exitGate.transform.position) * 25, Ball().rigidbody2D.velocity);
		Assert.True(Ball().rigidbody2D.velocity.x < 0);
		Assert.Equal(1, Printed("match plays portalSound"));
	}

	[Fact]
	public void BlockingGatesBounceBallAndBringOneStunPowerUpAPoint() {
		GameObject ball = Ball();
		GameObject first = Gate(match.gatesPlayer1, GateController.Type.Block, 0);
		GameObject second = Gate(match.gatesPlayer1, GateController.Type.Block, 1);
		Put(ball, first.transform.position + new Vector3(0.3f, 0.1f, 0));
		// The bounce is 25 times the ball's offset from the gate: 0.3 and 0.1 give (7.5, 2.5).
		Near(new Vector2(7.5f, 2.5f), ball.rigidbody2D.velocity);
		Assert.Equal(1, Printed("match plays blockSound"));
		Assert.Empty(GameObject.FindGameObjectsWithTag("powerUp"));
		// The ball alternates between the two gates so that every Put starts a new overlap.
		// Putting it back into the gate it is still touching would send no trigger. None of these
		// hits adds a power-up until the fourth.
		Put(ball, second.transform.position + new Vector3(0.3f, 0, 0));
		Put(ball, first.transform.position + new Vector3(0.3f, 0, 0));
		Put(ball, second.transform.position + new Vector3(0.3f, 0, 0));
		GameObject powerUp = Assert.Single(GameObject.FindGameObjectsWithTag("powerUp"));
		Near(first.transform.FindChild("gateSpawnPoint").position, powerUp.transform.position);
	}

	[Fact]
	public void StunSlowsRivalForSevenAndAHalfSecondsAndAPointRestoresItOnce() {
		Player2Controller rival = player2.GetComponent<Player2Controller>();
		// Placed on player 1, the power-up overlaps player 1's box on the next frame and cuts the
		// rival's top speed from 50 to 5.
		Object.Instantiate(match.stunPowerUp, player1.transform.position, Quaternion.identity);
		Engine.Run(1);
		Assert.Equal(5, rival.maxPlayerSpeed, 3);
		Assert.Equal(1, Printed("player2 animation stun on"));
		// 441 frames is still under 7.5 seconds, while 451 is past it.
		Engine.Run(440);
		Assert.Equal(5, rival.maxPlayerSpeed, 3);
		Engine.Run(10);
		Assert.Equal(50, rival.maxPlayerSpeed, 3);
		Assert.Equal(1, Printed("player2 animation stun off"));

		Object.Instantiate(match.stunPowerUp, player1.transform.position, Quaternion.identity);
		Engine.Run(1);
		// A point scored while the stun is on restores the speed at once, and the timed restore
		// later leaves it at 50.
		Put(Ball(), Gate(match.gatesPlayer1, GateController.Type.Win).transform.position);
		Assert.Equal(50, rival.maxPlayerSpeed, 3);
		Engine.Run(460);
		Assert.Equal(50, rival.maxPlayerSpeed, 3);
	}

	[Fact]
	public void MidFieldBarrierTurnsPlayerBackAndDropsTheBall() {
		GameObject ball = Catch();
		player1.rigidbody2D.velocity = new Vector2(12, 1);
		// The barrier turns the player back when the centres are within 0.6 on x. In the Put
		// frame, drag makes the speed 12 / (1 + 5/60) ≈ 11.08, which moves the player about 0.185,
		// from -0.75 to about -0.565.
		Put(player1, new Vector3(-0.75f, 0, 0));
		Assert.True(player1.rigidbody2D.velocity.x < -11);
		Assert.True(player1.rigidbody2D.velocity.y > 0);
		Assert.Null(ball.transform.parent);
	}

	[Fact]
	public void ForceFieldRimTurnsAndHaloShrinksWhileFireIsHeld() {
		foreach ((string fire, string name) in new[] { ("Fire1", "forceField1"), ("Fire2", "forceField2") }) {
			Transform field = GameObject.Find(name).transform;
			Transform halo = field.FindChild("halo(Clone)");
			// Only the quaternion's z part is compared, so any turn about z counts.
			float turned = field.rotation.z;
			Input.SetButton(fire, true);
			Engine.Run(60);
			Assert.NotEqual(turned, field.rotation.z);
			// One second of holding shrinks the halo to about half size. After release it grows
			// back, reaching exactly 1 within 70 frames.
			Assert.InRange(halo.localScale.x, 0.45f, 0.55f);
			Input.SetButton(fire, false);
			Engine.Run(30);
			Assert.InRange(halo.localScale.x, 0.6f, 0.9f);
			Engine.Run(40);
			Assert.Equal(1, halo.localScale.x);
		}
	}

	[Fact]
	public void EveryGateSlotBecomesEachTypeOverManyPoints() {
		GameObject[] slots = match.gatesPlayer1.Concat(match.gatesPlayer2).ToArray();
		var seen = slots.Select(_ => new System.Collections.Generic.HashSet<GateController.Type>()).ToArray();
		for (int point = 0; point < 100; point++) {
			// Calling Start directly redraws the gate types without running frames, and 100 draws
			// should give each of the eight slots all three types.
			match.Start();
			for (int i = 0; i < slots.Length; i++) {
				seen[i].Add(slots[i].GetComponent<GateController>().type);
			}
		}
		Assert.All(seen, types => Assert.Equal(3, types.Count));
	}
}
