/*
 * Drives player one. Start, setWin and setLose trigger a two-second glide back to the
 * spawnPointPlayer1 object, and setIdle then returns control. While in control, Horizontal1 and
 * Vertical1 push the body with force, and Fire1 shoots a ball the player is carrying. The glide
 * uses two flags: startGoingToSpawnPoint records the start point on the next frame, and
 * goingToSpawnPoint runs the interpolation until it ends.
 */
using UnityEngine;

public class Player1Controller : MonoBehaviour {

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
			
			float playerHorizontal = Input.GetAxis ("Horizontal1");
			float playerVertical = Input.GetAxis("Vertical1");
			
			rigidbody2D.AddForce(new Vector2(playerHorizontal * maxPlayerSpeed, playerVertical * maxPlayerSpeed));
			
			GameObject ball = GameObject.FindWithTag("ball");
			
			// Only a ball parented to this player, matched by name, can be shot.
			if (Input.GetButtonDown ("Fire1") && ball.transform.parent != null && ball.transform.parent.name == this.name){	
				ball.rigidbody2D.isKinematic = false;
				ball.transform.parent = null;
				
				// The shot points from the player's center toward the ball, at unit length.
				Vector2 normalVect = (ball.transform.position - transform.position).normalized;
				
				ball.rigidbody2D.velocity = normalVect * maxShotSpeed;
				// With maxShotSpeed 20 and backfireFactor 0.5, the player recoils at speed 10
				// opposite to the shot.
				transform.rigidbody2D.velocity = -normalVect * maxShotSpeed * backfireFactor;
				audio.PlayOneShot (fireSound);
			}
		} else if (startGoingToSpawnPoint){
			// Captured once, so the glide runs from where the player stood when it began.
			startTime = Time.time;
			startPoint = transform.position;
			goalPoint = GameObject.Find("spawnPointPlayer1").transform.position;
			startGoingToSpawnPoint = false;
			goingToSpawnPoint = true;
			
		} else if (goingToSpawnPoint) {
			float timeSinceStarted = Time.time - startTime;
			// The glide always lasts 2 seconds, whatever the distance.
			float percentageComplete = timeSinceStarted / 2.0f;
			
			transform.position = Vector2.Lerp(startPoint, goalPoint, percentageComplete);
			
			// Lerp clamps at the goal once two seconds pass, but its sum can round a hair off it.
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
	public void setIdle() {
		goingToSpawnPoint = false;
		this.gameObject.rigidbody2D.velocity = Vector2.zero;
		// Resets maxPlayerSpeed to 50 each time it is called.
		maxPlayerSpeed = 50.0f;
		if (animator != null) {
			animator.SetBool("win", false);
			animator.SetBool("lose", false);
			animator.SetBool("stun", false);
		}
	}
	/// <summary>
	/// This only changes the animation. StunPowerUpController scales the speed.
	/// </summary>
	public void setStun(bool stun) {
		if (animator != null) {
			animator.SetBool("stun", stun);
		}
	}
}
