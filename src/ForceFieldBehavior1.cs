using UnityEngine;

/// <summary>
/// Player one's force field: spins its rim and hands any ball that enters its trigger to the
/// field's parent.
/// </summary>
public class ForceFieldBehavior1 : MonoBehaviour {
	public float degPerSecond = 50.0f;
	public bool clockwiseRotation = true;
	public Color colorHaloLimit;
	public Color colorHalo;
	public float timeToDepleteField = 2.0f;
	public float timeToResetField = 2.0f;
	public GameObject halo;
	public AudioClip getBall;

	private GameObject clone;
	private Vector2 haloSize;
	private float timeStartedLerping;
	private Vector2 startHaloScale;
	private Vector2 endHaloScale;
	private bool startedLerpingHalo;
	private float timeToLerp;
	private float scaleAmount = 1.0f;
	private float interruptedScale = 1.0f;
	private bool isFieldDepleted;
	private float resetTimer;

	// Use this for initialization
	void Start () {
		clone = Instantiate(halo, this.transform.position, this.transform.rotation) as GameObject;
		clone.transform.parent = this.transform;
		// The halo starts at full scale 1, which is the upper bound CheckFieldState expands back
		// to.
		clone.transform.localScale = new Vector2(scaleAmount, scaleAmount);
		SetColors();
		resetTimer = timeToResetField;
	}
	
	// Update is called once per frame
	void Update () {
		RotateHaloLimit ();
		CheckFieldState ();
    }

	void OnTriggerEnter2D(Collider2D other){
		if (other.gameObject.tag == "ball") {
			// Parenting the ball to the owner starts the orbit in BallOrbiting and marks the ball
			// as caught for firing.
			other.gameObject.transform.parent = this.transform.parent;
		}
	}

	//Setea el color inicial de los anillos de la cupula de fuerza
	void SetColors(){
		SpriteRenderer haloLimit = gameObject.GetComponent<SpriteRenderer> ();
		SpriteRenderer haloForceField = clone.GetComponent<SpriteRenderer> ();
		
		haloLimit.color = colorHaloLimit;
		haloForceField.color = colorHalo;
	}
	
	//Rotacion de los cinturones de la cupula
	void RotateHaloLimit(){
		if (clockwiseRotation)
			this.transform.Rotate (0, 0, -degPerSecond * Time.deltaTime);
		else
			this.transform.Rotate (0, 0, degPerSecond * Time.deltaTime);
	}
	
	void LerpHaloForceField(){
		float timeSinceStarted = Time.time - timeStartedLerping;
		// The percentage can exceed 1; Vector2.Lerp clamps it, so the scale stops at the end
		// value.
		float percentageComplete = timeSinceStarted / timeToLerp;
		
		clone.transform.localScale = Vector2.Lerp(startHaloScale, endHaloScale, percentageComplete);
	}
	
	//Valida que sucede con la cupula cuando el usuario interactua con un power up
	void CheckFieldState(){
		// Shrinks the halo while Fire1 is held and grows it back when released.
		if (Input.GetButton("Fire1") && clone.transform.localScale.x > 0) {
			//Esto asegura que no se ejecute el metodo para inicializar variables todo el tiempo mientras el jugador dispara
			if(!startedLerpingHalo){
				timeStartedLerping = Time.time;
				startedLerpingHalo = true;
				startHaloScale = clone.transform.localScale;
				interruptedScale = clone.transform.localScale.x;
				endHaloScale = new Vector2(0.0f, 0.0f);
				// Scaling the duration by the current size keeps the shrink rate constant: from
				// scale 0.5 with timeToDepleteField 2 the halo reaches zero in 1 second.
				timeToLerp = timeToDepleteField * interruptedScale;
			}
			//Se encoje la cupula con un efecto de animacion
			LerpHaloForceField();
		}
		
		//Si no esta disparando y la cupula ya se ha encogido por completo, se debe expandir con animacion
		if (!Input.GetButton("Fire1") && clone.transform.localScale.x < 1.0f) {
			if(startedLerpingHalo){
				startedLerpingHalo = false;
				startHaloScale = clone.transform.localScale;
				interruptedScale = clone.transform.localScale.x;
				endHaloScale = new Vector2(1.0f, 1.0f);
				timeStartedLerping = Time.time;
				// Growth time is proportional to the missing size: from scale 0.25 it takes 2 ×
				// 0.75 = 1.5 seconds to return to 1.
				timeToLerp = timeToDepleteField * (1.0f - interruptedScale);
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
			// After the reset delay the halo restarts from a near-zero scale rather than zero, so
			// the grow branch can run.
			clone.transform.localScale = new Vector2(.001f, .001f);
		}
	}


}
