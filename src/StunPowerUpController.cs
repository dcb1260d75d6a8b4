/*
 * Acts as a pickup. When player1 or player2 touches it, it hides itself, disables its collider and
 * slows the other player to a tenth of maxPlayerSpeed with the stun animation. After 7.5 seconds,
 * or when MatchController calls Recover after a score, it restores the speed, clears the animation
 * and destroys itself.
 */
using UnityEngine;

public class StunPowerUpController : MonoBehaviour {
	/// <summary>
	/// Null until Stun runs, so Recover on an untouched pickup only destroys it.
	/// </summary>
	private string stunnedPlayerName;
	private float stunFactor = .1f;
	private float recoverDelay = 7.5f;

	public void OnTriggerEnter2D(Collider2D collider){
		if (collider.name == "player1" || collider.name == "player2") {
			this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			this.gameObject.collider2D.enabled = false;
			Stun(collider.name);
		}
	}
	
	private void Stun(string playerName) {
		if (playerName == "player1") {
			Player2Controller player2Controller = GameObject.Find ("player2").GetComponent<Player2Controller> ();
			player2Controller.maxPlayerSpeed *= stunFactor;
			player2Controller.setStun (true);
			stunnedPlayerName = "player2";
			Invoke ("Recover", recoverDelay);
		} else if (playerName == "player2") {
			Player1Controller player1Controller = GameObject.Find ("player1").GetComponent<Player1Controller> ();
			player1Controller.maxPlayerSpeed *= stunFactor;
			player1Controller.setStun (true);
			stunnedPlayerName = "player1";
			Invoke ("Recover", recoverDelay);
		}
	}

	public void Recover() {
		if (stunnedPlayerName == "player1") {
			Player1Controller player1Controller = GameObject.Find ("player1").GetComponent<Player1Controller> ();
			// 1 / 0.1 is 10, so a speed of 50 slowed to 5 comes back to about 50.
			player1Controller.maxPlayerSpeed *= 1 / stunFactor;
			player1Controller.setStun (false);
		} else if (stunnedPlayerName == "player2") {
			Player2Controller player2Controller = GameObject.Find ("player2").GetComponent<Player2Controller> ();
			player2Controller.maxPlayerSpeed *= 1 / stunFactor;
			player2Controller.setStun (false);
		}
		stunnedPlayerName = null;
		Destroy (this.gameObject);
	}
}
