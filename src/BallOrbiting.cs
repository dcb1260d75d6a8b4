/*
 * Keeps a ball circling its parent while it has one: each frame the ball is placed on a circle
 * around the parent's position, and its angle then moves on by an amount scaled by frame time.
 */
using UnityEngine;

public class BallOrbiting : MonoBehaviour
{
	public float distance = 10.0f;
	public float rotationSpeedScale = 1f;
	private float angle;
	private float rotationSpeed;
	
	// Use this for initialization
	void Start () {
		// This is in radians per second, so with rotationSpeedScale 1 it is π, which is half a
		// turn each second.
		rotationSpeed = rotationSpeedScale * Mathf.PI;
		// This replaces whatever the inspector set, so the orbit radius starts at 0.5.
		distance = .5f;
		this.gameObject.layer = 9;
	}
	
	// Update is called once per frame
	void Update () {
		if (this.transform.parent != null) {
			this.transform.rigidbody2D.isKinematic = false;
			this.transform.position = new Vector2 (this.transform.parent.position.x + distance * Mathf.Cos(angle), this.transform.parent.position.y + distance * Mathf.Sin(angle));
			// Wrapping at 2π keeps angle in [0, 2π). For example, 6.2 + 0.2 becomes about 0.117.
			angle = (angle + rotationSpeed * Time.deltaTime) % (2 * Mathf.PI);
		}
	}
}
