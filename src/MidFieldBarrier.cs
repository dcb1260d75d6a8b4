/*
 * Bounces a player off the middle line by negating its horizontal velocity. If that player is
 * holding the ball, it also frees the ball, re-enables its collider and pushes it with a fixed
 * force of (-500, 257).
 */
using UnityEngine;

public class MidFieldBarrier : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other){
		if (other.gameObject.tag == "player") {
			Vector2 otherVel = other.gameObject.rigidbody2D.velocity;
			other.rigidbody2D.velocity = new Vector2(-otherVel.x, otherVel.y);
			GameObject ball = GameObject.FindWithTag("ball");
			if(ball.transform.parent != null && ball.transform.parent.name == other.name){
					ball.rigidbody2D.isKinematic = false;
					ball.collider2D.enabled = true;
					ball.transform.parent = null;
					ball.rigidbody2D.AddForce(new Vector2(-500.0f, 257.0f));
				}
			}
	}
}
