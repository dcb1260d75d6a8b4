/*
 * Drives a rotating ring with a halo child that shrinks while Fire2 is held and grows back when it
 * is released, and hands a touching ball to the ring's parent. Start spawns the halo at full scale
 * under this object. Each frame, the ring turns and CheckFieldState picks a shrink or grow phase.
 * The startedLerpingHalo flag makes each phase capture its start scale, start time and duration
 * once, and LerpHaloForceField then moves the scale from those values. Releasing Fire2 mid-shrink,
 * or pressing it mid-growth, starts the other phase from the current scale.
 */
using UnityEngine;

public class ForceFieldBehavior2 : MonoBehaviour {

	public float degPerSecond = 50.0f;
	public bool clockwiseRotation = true;
	public Color colorHaloLimit;
	public Color colorHalo;
	public float timeToDepleteField = 2.0f;
	public float timeToResetField = 2.0f;
	public GameObject halo;
	public AudioClip getBall;



	/// <summary>
	/// This is the halo instance created in Start. It is parented here so it turns with the ring,
	/// and every scale change acts on it.
	/// </summary>
	private GameObject clone;
	private Vector2 haloSize;
	private float timeStartedLerping;
	private Vector2 startHaloScale;
	private Vector2 endHaloScale;
	/// <summary>
	/// Set when a shrink phase starts and cleared when a grow phase takes over. Because of this,
	/// each phase runs its setup only on its first frame.
	/// </summary>
	private bool startedLerpingHalo;
	private float timeToLerp;
	private float scaleAmount = 1.0f;
	/// <summary>
	/// Holds the halo's x-scale when the current phase began. It is used to size that phase's
	/// duration.
	/// </summary>
	private float interruptedScale = 1.0f;
	private bool isFieldDepleted;
	private float resetTimer;


	// Use this for initialization
	void Start () {
		clone = Instantiate(halo, this.transform.position, this.transform.rotation) as GameObject;
		clone.transform.parent = this.transform;
		clone.transform.localScale = new Vector2(scaleAmount, scaleAmount);
		SetColors();
		resetTimer = timeToResetField;
	}
	
	// Update is called once per frame
	void Update () {
		RotateHaloLimit ();
		CheckFieldState ();
    }

	/// <summary>
	/// The ball becomes a child of this ring's parent, which BallOrbiting then circles each frame.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other){
		if (other.gameObject.tag == "ball") {
			other.gameObject.transform.parent = this.transform.parent;
		}
	}
	
	void SetColors(){
		SpriteRenderer haloLimit = gameObject.GetComponent<SpriteRenderer> ();
		SpriteRenderer haloForceField = clone.GetComponent<SpriteRenderer> ();
		
		haloLimit.color = colorHaloLimit;
		haloForceField.color = colorHalo;
	}
	
	
	void RotateHaloLimit(){
		if (clockwiseRotation)
			this.transform.Rotate (0, 0, -degPerSecond * Time.deltaTime);
		else
			this.transform.Rotate (0, 0, degPerSecond * Time.deltaTime);
	}
	
	/// <summary>
	/// Once more than timeToLerp has passed, percentageComplete goes above 1. Vector2.Lerp clamps
	/// it, so the scale rests at endHaloScale.
	/// </summary>
	void LerpHaloForceField(){
		float timeSinceStarted = Time.time - timeStartedLerping;
		float percentageComplete = timeSinceStarted / timeToLerp;
		
		clone.transform.localScale = Vector2.Lerp(startHaloScale, endHaloScale, percentageComplete);
	}
	
	void CheckFieldState(){
		// The shrink runs only while the halo has some size left, and stops acting once x reaches
		// 0.
		if (Input.GetButton("Fire2") && clone.transform.localScale.x > 0) {
			if(!startedLerpingHalo){
				timeStartedLerping = Time.time;
				startedLerpingHalo = true;
				startHaloScale = clone.transform.localScale;
				interruptedScale = clone.transform.localScale.x;
				endHaloScale = new Vector2(0.0f, 0.0f);
				// The duration is proportional to the remaining scale, so the shrink rate is
				// constant. For example, with timeToDepleteField 2, a halo at 0.5 empties in 1
				// second, the same 0.5 per second as from full size.
				timeToLerp = timeToDepleteField * interruptedScale;
			}
			LerpHaloForceField();
		}
		
		// The grow branch runs only below full size. A halo already at 1 is left alone.
		if (!Input.GetButton("Fire2") && clone.transform.localScale.x < 1.0f) {
			if(startedLerpingHalo){
				startedLerpingHalo = false;
				startHaloScale = clone.transform.localScale;
				interruptedScale = clone.transform.localScale.x;
				endHaloScale = new Vector2(1.0f, 1.0f);
				timeStartedLerping = Time.time;
				// Growing from 0.25 with timeToDepleteField 2 lasts 1.5 seconds.
				timeToLerp = timeToDepleteField * (1 - interruptedScale);
			}
			LerpHaloForceField();
		}
		
	}
	
	void WaitForReset(){
		if (resetTimer > 0) {
			resetTimer -= Time.deltaTime;
		} else {
			resetTimer = timeToResetField;
			isFieldDepleted = false;
			clone.transform.localScale = new Vector2(.001f, .001f);
		}
	}


}
