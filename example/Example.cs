// The engine's part of the game, done by hand: builds the arena the scripts look up, then runs the
// frames from typed input and prints what is on screen after each line.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Arena {
	/// <summary>Empties the engine and builds the scene; the first frame starts the match.</summary>
	public static MatchController Build() {
		// Every call wipes the scene, pending invokes, time and input, so a second Build (the
		// tests do this) starts a fresh match and objects from the earlier build are no longer
		// found.
		Engine.Reset();
		GameObject matchObject = new GameObject("match");
		MatchController match = matchObject.AddComponent<MatchController>();
		// Sounds given to the match object come out through this source, so the log reads "match
		// plays scoreSound" and the like.
		matchObject.AddComponent<AudioSource>();
		match.portalSound = Clip("portalSound");
		match.blockSound = Clip("blockSound");
		match.scoreSound = Clip("scoreSound");
		match.centerSpawn = Place("centerSpawn", 0, 0);
		// The two spawn points are not stored on the match; the only way to reach them is by name
		// through GameObject.Find, which is also how the tests move them.
		Place("spawnPointPlayer1", -5, 0);
		Place("spawnPointPlayer2", 5, 0);
		match.gatesPlayer1 = Gates(matchObject, GateController.Ownership.Player1, -10);
		match.gatesPlayer2 = Gates(matchObject, GateController.Ownership.Player2, 10);
		match.lightsPlayer1 = Lights("lightPlayer1_", -1);
		match.lightsPlayer2 = Lights("lightPlayer2_", 1);
		// The barrier is a trigger 0.2 wide and 12 tall on the centre line, covering y from -6 to
		// 6.
		Box(Place("midFieldBarrier", 0, 0), 0.2f, 12, true).gameObject.AddComponent<MidFieldBarrier>();

		// The halo is a prefab kept out of the scene and shared by both force fields; its
		// SpriteRenderer is copied into every instantiated halo.
		GameObject halo = GameObject.Prefab("halo");
		halo.AddComponent<SpriteRenderer>();
		// The players start away from their spawn points, at (-2, -3) and (2, 3), so the tests can
		// watch them glide home.
		GameObject player1 = Player("player1", -2, -3);
		player1.AddComponent<Player1Controller>().fireSound = Clip("fireSound");
		ForceFieldBehavior1 field1 = Field(player1, "forceField1").AddComponent<ForceFieldBehavior1>();
		field1.halo = halo;
		field1.getBall = Clip("getBall");
		field1.colorHaloLimit = field1.colorHalo = new Color(0, 0.5f, 1, 1);
		GameObject player2 = Player("player2", 2, 3);
		player2.AddComponent<Player2Controller>().fireSound = Clip("fireSound");
		ForceFieldBehavior2 field2 = Field(player2, "forceField2").AddComponent<ForceFieldBehavior2>();
		field2.halo = halo;
		field2.getBall = Clip("getBall");
		field2.colorHaloLimit = field2.colorHalo = new Color(1, 0.5f, 0, 1);

		// The ball is also a prefab, so FindWithTag("ball") only ever finds an instantiated copy,
		// never this original.
		match.ball = GameObject.Prefab("ball");
		match.ball.tag = "ball";
		match.ball.AddComponent<BallOrbiting>();
		match.ball.AddComponent<Rigidbody2D>().drag = 1;
		// The ball's box is solid, so it raises triggers only against trigger boxes such as gates,
		// force fields, the barrier and power-ups.
		Box(match.ball, 0.5f, 0.5f, false);
		match.stunPowerUp = GameObject.Prefab("stunPowerUp");
		match.stunPowerUp.tag = "powerUp";
		match.stunPowerUp.AddComponent<StunPowerUpController>();
		match.stunPowerUp.AddComponent<SpriteRenderer>();
		Box(match.stunPowerUp, 1, 1, true);
		return match;
	}

	private static AudioClip Clip(string name) {
		return new AudioClip { name = name };
	}

	private static GameObject Place(string name, float x, float y) {
		GameObject g = new GameObject(name);
		g.transform.position = new Vector2(x, y);
		return g;
	}

	private static Collider2D Box(GameObject g, float width, float height, bool trigger) {
		Collider2D box = g.AddComponent<Collider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>Four gates down one end, each with its spawn point a unit in front, toward the field.</summary>
	private static GameObject[] Gates(GameObject match, GateController.Ownership player, float x) {
		// Gate i sits at y = 3i - 4.5, which gives -4.5, -1.5, 1.5 and 4.5.
		return Enumerable.Range(0, 4).Select(i => {
			GameObject gate = Place("gate" + player + "_" + i, x, 3 * i - 4.5f);
			gate.transform.parent = match.transform;
			gate.AddComponent<GateController>().player = player;
			Box(gate, 1, 2, true);
			// x - Sign(x) moves the spawn point one unit toward the centre: -10 gives -9 and 10
			// gives 9. Every spawn point has the same name, so it is looked up among its own
			// gate's children.
			Place("gateSpawnPoint", x - System.Math.Sign(x), 3 * i - 4.5f).transform.parent = gate.transform;
			return gate;
		}).ToArray();
	}

	private static GameObject[] Lights(string name, float side) {
		return Enumerable.Range(0, 10).Select(i => {
			// The lights run outward from the centre along y = 6: x = -1 to -10 for side -1 and 1
			// to 10 for side 1.
			GameObject light = Place(name + i, side * (i + 1), 6);
			// A disabled renderer means the light is unlit; Program.Lit counts the enabled ones.
			light.AddComponent<SpriteRenderer>().enabled = false;
			return light;
		}).ToArray();
	}

	private static GameObject Player(string name, float x, float y) {
		GameObject player = Place(name, x, y);
		player.tag = "player";
		player.AddComponent<Rigidbody2D>().drag = 5;
		Box(player, 1, 1, false);
		player.AddComponent<AudioSource>();
		player.AddComponent<Animator>();
		return player;
	}

	private static GameObject Field(GameObject player, string name) {
		// The field starts at the player's position and is then parented, so it follows the player
		// at a zero offset.
		GameObject field = Place(name, player.transform.position.x, player.transform.position.y);
		field.transform.parent = player.transform;
		field.AddComponent<SpriteRenderer>();
		// Against the ball's 0.5 box, this 1.6 box overlaps when the centres are less than 1.05
		// apart on each axis.
		Box(field, 1.6f, 1.6f, true);
		return field;
	}
}

public static class Program {
	/// <summary>
	/// An AXIS=VALUE word is accepted only for these names, and a bare word only if it is in
	/// buttonNames.
	/// </summary>
	private static readonly string[] axisNames = { "Horizontal1", "Vertical1", "Horizontal2", "Vertical2" };
	private static readonly string[] buttonNames = { "Fire1", "Fire2" };

	/// <summary>Each line: FRAMES [AXIS=VALUE ...] [BUTTON ...]; an optional argument seeds Random.</summary>
	public static void Main(string[] args) {
		// With the invariant culture, values like "0.5" parse and print with a dot on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		if (args.Length > 0) {
			Random.seed = int.Parse(args[0]);
		}
		MatchController match = Arena.Build();
		string line;
		while ((line = System.Console.ReadLine()) != null) {
			// Anything after '#' is a comment, and runs of spaces or tabs count as a single
			// separator.
			string[] words = line.Split('#')[0].Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			int frames = 0;
			Dictionary<string, float> holding = new Dictionary<string, float>();
			// && binds tighter than ||, so the first word is bad unless it is a whole number of
			// zero or more. An empty line leaves unread null and is then skipped without a
			// message.
			string unread = words.Length == 0 || int.TryParse(words[0], out frames) && frames >= 0 ? null : words[0];
			foreach (string word in words.Skip(1)) {
				string[] pair = word.Split('=');
				float value = 1;
				// A word without '=' must be a button name, and its value stays 1. "Fire1=1"
				// splits into two parts, but Fire1 is not an axis, so the word is rejected.
				bool read = pair.Length == 2 ? axisNames.Contains(pair[0]) && float.TryParse(pair[1], out value) : buttonNames.Contains(word);
				if (!read) {
					// Only the first bad word is reported.
					unread = unread ?? word;
				}
				// A later word overwrites an earlier one, so "Horizontal1=1 Horizontal1=-1" holds
				// -1.
				holding[pair[0]] = value;
			}
			if (unread != null) {
				System.Console.WriteLine("cannot read '" + unread + "'; line skipped");
			}
			if (words.Length == 0 || unread != null) {
				continue;
			}
			// Each line gives the full set of held input. Release leaves the previous frame's
			// buttons in place, though, so a button named on two lines in a row counts as held
			// throughout and fires GetButtonDown only once.
			Input.Release();
			foreach (KeyValuePair<string, float> held in holding) {
				if (buttonNames.Contains(held.Key)) {
					Input.SetButton(held.Key, true);
				} else {
					Input.SetAxis(held.Key, held.Value);
				}
			}
			// A count of 0 runs no frames and just prints the screen again.
			Engine.Run(frames);
			System.Console.WriteLine(Screen(match));
		}
	}

	private static string Screen(MatchController match) {
		GameObject ball = GameObject.FindWithTag("ball");
		// A ball with no parent is free, and a parented ball is reported as held by that parent.
		string held = ball == null ? "" : ball.transform.parent == null ? " free" : " held by " + ball.transform.parent.name;
		return string.Format("{0:0.00}s  player1 {1}  player2 {2}  ball {3}{4}  lights {5}-{6}  powerUps {7}",
			Time.time, At(GameObject.Find("player1")), At(GameObject.Find("player2")), ball == null ? "none" : At(ball), held,
			Lit(match.lightsPlayer1), Lit(match.lightsPlayer2), GameObject.FindGameObjectsWithTag("powerUp").Length);
	}

	private static string At(GameObject g) {
		return string.Format("({0:0.00}, {1:0.00})", g.transform.position.x, g.transform.position.y);
	}

	/// <summary>
	/// This is public so the tests can count lit lights with it.
	/// </summary>
	public static int Lit(GameObject[] lights) {
		return lights.Count(light => light.GetComponent<SpriteRenderer>().enabled);
	}
}
