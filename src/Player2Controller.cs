/*
 * Controls player two, using Horizontal2, Vertical2 and Fire2 and gliding home to the
 * spawnPointPlayer2 object. A glide starts on Start, setWin or setLose and lasts two seconds, and
 * setIdle ends it, stopping the body and clearing the animation flags. While not gliding, input
 * pushes the body with force, and a carried ball can be shot outward, kicking the player back the
 * opposite way.
 */
using UnityEngine;

public class Player2Controller : MonoBehaviour {

	public float maxPlayerSpeed = 50.0f;
	public float maxShotSpeed = 20.0f;
	public float backfireFactor = 0.5f;
	public AudioClip fireSound;
	
	private bool startGoingToSpawnPoint;
	private bool goingToSpawnPoint;
	private float startTime;
	private Vector2 distanceToStartPoint;
	private Vector2 startPoint;
	private Vector2 goalPoint;
	private Animator animator;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		startGoingToSpawnPoint = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!startGoingToSpawnPoint && !goingToSpawnPoint) {
			float playerHorizontal = Input.GetAxis ("Horizontal2");
			float playerVertical = Input.GetAxis("Vertical2");
			
			rigidbody2D.AddForce(new Vector2(playerHorizontal * maxPlayerSpeed, playerVertical * maxPlayerSpeed));
			
			GameObject ball = GameObject.FindWithTag("ball");
			
			// The shot fires only if the ball's parent has this player's name.
			if (Input.GetButtonDown ("Fire2") && ball.transform.parent != null && ball.transform.parent.name == this.name){	
				ball.rigidbody2D.isKinematic = false;
				ball.transform.parent = null;
				
				Vector2 normalVect = (ball.transform.position - transform.position).normalized;
				ball.rigidbody2D.velocity = normalVect * maxShotSpeed;
				// For example, a shot at 20 with backfireFactor 0.5 recoils the player at 10.
				transform.rigidbody2D.velocity = -normalVect * maxShotSpeed * backfireFactor;
				
				audio.PlayOneShot (fireSound);				
			}
		} else if (startGoingToSpawnPoint){
			// The start point and goal are taken once, on the first frame after the glide was
			// requested.
			startTime = Time.time;
			startPoint = transform.position;
			goalPoint = GameObject.Find("spawnPointPlayer2").transform.position;
			startGoingToSpawnPoint = false;
			goingToSpawnPoint = true;
			
		} else if (goingToSpawnPoint) {
			float timeSinceStarted = Time.time - startTime;
			// Fixed at 2 seconds, so a longer trip moves faster.
			float percentageComplete = timeSinceStarted / 2.0f;
			
			transform.position = Vector2.Lerp(startPoint, goalPoint, percentageComplete);
			
			// Lerp's sum can round a hair off the goal, so the glide also ends once two seconds pass.
			if(Vector2.Distance(transform.position, goalPoint) == 0 || percentageComplete >= 1.0f) {
				setIdle();
			}
		}
	}
	
	public void setWin() {
		startGoingToSpawnPoint = true;
		if (animator != null) {
			animator.SetBool("win", true);
			animator.SetBool("lose", false);
			animator.SetBool("stun", false);
		}
	}
	public void setLose() {
		startGoingToSpawnPoint = true;
		if (animator != null) {
			animator.SetBool("win", false);
			animator.SetBool("stun", false);
			animator.SetBool("lose", true);
		}
	}
	/// <summary>
	/// Zeroes velocity so the player starts the point at rest. maxPlayerSpeed is left unchanged.
	/// </summary>
	public void setIdle() {
		goingToSpawnPoint = false;
		this.gameObject.rigidbody2D.velocity = Vector2.zero;
		if (animator != null) {
			animator.SetBool("win", false);
			animator.SetBool("lose", false);
			animator.SetBool("stun", false);
		}
	}
	/// <summary>
	/// Affects only the animator. The speed change comes from StunPowerUpController.
	/// </summary>
	public void setStun(bool stun) {
		if (animator != null) {
			animator.SetBool("stun", stun);
		}
	}
}
