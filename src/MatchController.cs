/*
 * Runs a match. StartPoint shuffles gate roles, spawns the ball at centerSpawn and idles both
 * players. Gates then report into Score, TraversePortal or block. Score credits the gate owner's
 * opponent, lights that opponent's next lamp, removes the ball and recovers power-ups, then
 * schedules the next point or a full reset. block bounces the ball and tracks Block-gate hits per
 * side; once both of a side's Block gates have been struck, it spawns one stun power-up at one of
 * them for that point.
 */
using UnityEngine;

public class MatchController : MonoBehaviour {
	
	/// <summary>
	/// This prefab is instantiated once per point, and TraversePortal destroys and respawns it.
	/// </summary>
	public GameObject ball;
	public GameObject stunPowerUp;
	public GameObject centerSpawn;

	/// <summary>
	/// AssignGates gives roles to indexes 0 to 3, so each array needs at least four gates.
	/// </summary>
	public GameObject[] gatesPlayer1;
	public GameObject[] gatesPlayer2;

	/// <summary>
	/// Score lights the entry at the current score before raising it, so scores up to 10 use
	/// indexes 0 to 9.
	/// </summary>
	public GameObject[] lightsPlayer1;
	public GameObject[] lightsPlayer2;

	public AudioClip portalSound;
	public AudioClip blockSound;
	public AudioClip scoreSound;
	
	public float portalSpeed = 25.0f;
	public float blockSpeed = 25.0f;

	private int player1Score = 0;
	private int player2Score = 0;
	/// <summary>
	/// Stops a second stun power-up from spawning for the same side within a point. AssignGates
	/// clears it.
	/// </summary>
	private bool stunPowerUpSpawned1 = false;
	private bool stunPowerUpSpawned2 = false;

	public void Start () {
		StartPoint();
	}

	private void StartPoint() {
		AssignGates();
		Instantiate(ball, centerSpawn.transform.position, centerSpawn.transform.rotation);
		GameObject.Find("player1").GetComponent<Player1Controller>().setIdle();
		GameObject.Find("player2").GetComponent<Player2Controller>().setIdle();
	}

	/// <summary>
	/// player owns the gate the ball entered, so the other side gains the point. For example, a
	/// ball in a Player1 gate lights lightsPlayer2[player2Score] and then raises player2Score.
	/// </summary>
	public void Score(GateController.Ownership player){

		switch (player) {
			case GateController.Ownership.Player1:
			lightsPlayer2[player2Score].GetComponent<SpriteRenderer>().enabled = true;
			player2Score += 1;
			GameObject.Find("player2").GetComponent<Player2Controller>().setWin();
			GameObject.Find("player1").GetComponent<Player1Controller>().setLose();
			break;
			
			case GateController.Ownership.Player2:
			lightsPlayer1[player1Score].GetComponent<SpriteRenderer>().enabled = true;
			player1Score += 1;
			GameObject.Find("player1").GetComponent<Player1Controller>().setWin();
			GameObject.Find("player2").GetComponent<Player2Controller>().setLose();
			break;
		}

		audio.PlayOneShot (scoreSound);
		
		GameObject toDestroy = GameObject.FindWithTag("ball");
		if (toDestroy != null) {
			Destroy(toDestroy);
		}
		
		GameObject[] toDestroyPowerUps = GameObject.FindGameObjectsWithTag("powerUp");

		foreach (var powerUp in toDestroyPowerUps) {
			// Recover undoes any stun still running and destroys the power-up, so none carries
			// into the next point.
			powerUp.GetComponent<StunPowerUpController>().Recover();
		}

		// When either score reaches 10, ResetMatch runs after 3 seconds instead, clearing scores
		// and lamps before starting a fresh point.
		if(player1Score < 10 && player2Score < 10){
			Invoke("StartPoint", 2.0f);
		} else {
			Invoke("ResetMatch", 3.0f);
		}

	}

	/// <summary>
	/// A ball entering one side's portal comes out of the opposing side's portal.
	/// </summary>
	public void TraversePortal(GateController.Ownership player){
		switch (player) {
			case GateController.Ownership.Player1:
			foreach(GameObject gate in gatesPlayer2) {
				if(gate.GetComponent<GateController>().type == GateController.Type.Portal){
					// The loop breaks after the first Portal gate, so only one new ball is
					// spawned.
					Destroy(GameObject.FindWithTag("ball"));
					SpawnBallFromPortal(gate);
					break;
				}
			}

			break;
			case GateController.Ownership.Player2:
			foreach(GameObject gate in gatesPlayer1) {
				if(gate.GetComponent<GateController>().type == GateController.Type.Portal){
					Destroy(GameObject.FindWithTag("ball"));
					SpawnBallFromPortal(gate);
					break;
				}
			}
			break;
		}

		audio.PlayOneShot (portalSound);
	}

	public void block(GameObject gate, GameObject ball) {
		// The ball bounces away from the gate, at a speed that scales with its distance from the gate.
		Vector2 direction = ball.transform.position - gate.transform.position;
		ball.rigidbody2D.velocity = direction * blockSpeed;

		GateController gateBehavior = gate.GetComponent<GateController>();

		// Hit tracking for a side runs only until that side's power-up has spawned this point.
		if (gateBehavior.player == GateController.Ownership.Player1 && stunPowerUpSpawned1 == false) {
			foreach(GameObject g in gatesPlayer1) {
				// Marks the struck gate only if it is in this side's array.
				if(g == gate && !gateBehavior.isHit()) {
					gateBehavior.setHit(true);
					break;
				}
			}
			
			// Counts this side's struck Block gates and keeps one that is not the gate just hit.
			// With two Block gates per side, a count of 2 means both are struck, and the power-up
			// appears at the one hit earlier.
			int playerHit = 0;
			GameObject blockGate = null;
			foreach(GameObject g in gatesPlayer1){
				gateBehavior = g.GetComponent<GateController>();
				if(gateBehavior.isHit() && gateBehavior.type == GateController.Type.Block){
					playerHit++;
					if(g != gate){
						blockGate = g;
					}
				}
			}
			
			if (playerHit == 2 && blockGate != null){
				stunPowerUpSpawned1 = true;
				spawnStunPowerUp(blockGate);
			} 
		}else if(gateBehavior.player == GateController.Ownership.Player2 && stunPowerUpSpawned2 == false) {
			foreach(GameObject g in gatesPlayer2) {
				if(g == gate && !gateBehavior.isHit()) {
					gateBehavior.setHit(true);
					break;
				}
			}
			
			int playerHit = 0;
			GameObject blockGate = null;

			foreach(GameObject g in gatesPlayer2){
				gateBehavior = g.GetComponent<GateController>();
				if(gateBehavior.isHit() && gateBehavior.type == GateController.Type.Block){
					playerHit++;
					if(g != gate){
						blockGate = g;
					}
				}
			}
			
			if (playerHit == 2 && blockGate != null){
				stunPowerUpSpawned2 = true;
				spawnStunPowerUp(blockGate);
			} 
		}

		audio.PlayOneShot (blockSound);
	}

	private void SpawnBallFromPortal(GameObject gate){
		// The launch direction runs from the gate center to its gateSpawnPoint child and is not
		// normalized. For example, an offset of 0.2 at portalSpeed 25 gives a speed of 5.
		Transform spawnPoint = gate.transform.FindChild("gateSpawnPoint");
		Vector2 direction = spawnPoint.position - gate.transform.position;
		GameObject newBall = Instantiate(ball, spawnPoint.position, spawnPoint.rotation) as GameObject;
		newBall.rigidbody2D.velocity = direction * portalSpeed;
		
	}

	private void AssignGates(){
		// Each side gets one Win, one Portal and two Block gates in shuffled positions, and all
		// hit marks and power-up flags are cleared for the new point.
		int[] indexArrayPlayer1 = {0, 1, 2, 3};
		int[] indexArrayPlayer2 = {0, 1, 2, 3};

		RandomizeArray(indexArrayPlayer1);
		RandomizeArray(indexArrayPlayer2);

		gatesPlayer1[indexArrayPlayer1[0]].GetComponent<GateController>().type = GateController.Type.Win;
		gatesPlayer1[indexArrayPlayer1[1]].GetComponent<GateController>().type = GateController.Type.Portal;
		gatesPlayer1[indexArrayPlayer1[2]].GetComponent<GateController>().type = GateController.Type.Block;
		gatesPlayer1[indexArrayPlayer1[3]].GetComponent<GateController>().type = GateController.Type.Block;

		gatesPlayer2[indexArrayPlayer2[0]].GetComponent<GateController>().type = GateController.Type.Win;
		gatesPlayer2[indexArrayPlayer2[1]].GetComponent<GateController>().type = GateController.Type.Portal;
		gatesPlayer2[indexArrayPlayer2[2]].GetComponent<GateController>().type = GateController.Type.Block;
		gatesPlayer2[indexArrayPlayer2[3]].GetComponent<GateController>().type = GateController.Type.Block;

		gatesPlayer1[indexArrayPlayer1[0]].GetComponent<GateController>().setHit(false);
		gatesPlayer1[indexArrayPlayer1[1]].GetComponent<GateController>().setHit(false);
		gatesPlayer1[indexArrayPlayer1[2]].GetComponent<GateController>().setHit(false);
		gatesPlayer1[indexArrayPlayer1[3]].GetComponent<GateController>().setHit(false);
		
		gatesPlayer2[indexArrayPlayer2[0]].GetComponent<GateController>().setHit(false);
		gatesPlayer2[indexArrayPlayer2[1]].GetComponent<GateController>().setHit(false);
		gatesPlayer2[indexArrayPlayer2[2]].GetComponent<GateController>().setHit(false);
		gatesPlayer2[indexArrayPlayer2[3]].GetComponent<GateController>().setHit(false);

		stunPowerUpSpawned1 = false;
		stunPowerUpSpawned2 = false;
	}
	

	/// <summary>
	/// Shuffles the array in place, swapping each position from the end with a random position at
	/// or before it.
	/// </summary>
	private void RandomizeArray(int[] list){
		for (int lastIndex = list.Length-1; lastIndex > 0; lastIndex--){
			// The upper bound of Random.Range with ints is exclusive, so lastIndex + 1 lets an element
			// stay at its own index.
			int randomIndex = Random.Range(0,lastIndex + 1);
			int temp = list[lastIndex];
			list[lastIndex] = list[randomIndex];
			list[randomIndex] = temp;
		}
	}

	private void spawnStunPowerUp(GameObject gate) {
		// The power-up appears at the gate's gateSpawnPoint child.
		Transform spawnPoint = gate.transform.FindChild("gateSpawnPoint");
		Instantiate(stunPowerUp, spawnPoint.position, spawnPoint.rotation);
	}

	/// <summary>
	/// The score arrays and lamps are cleared before StartPoint, so the new match begins at 0 to 0
	/// with all lamps off.
	/// </summary>
	private void ResetMatch() {
		player1Score = 0;
		player2Score = 0;
		
		foreach(GameObject light1 in lightsPlayer1) {
			light1.GetComponent<SpriteRenderer> ().enabled = false;
		}
		
		foreach(GameObject light2 in lightsPlayer2) {
			light2.GetComponent<SpriteRenderer>().enabled = false;
		}

		StartPoint ();
	}
}
