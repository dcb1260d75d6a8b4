/*
 * Acts as a gate that reacts to a loose ball, meaning one with no parent. Depending on its current
 * type, it asks the MatchController on its parent object to score, teleport or bounce the ball.
 */
using UnityEngine;

public class GateController : MonoBehaviour {
	/// <summary>
	/// Set by MatchController.block on a struck gate and cleared by AssignGates at each point. It
	/// is read to count struck Block gates.
	/// </summary>
	private bool hit;   

	public GateController.Type type;
	public Ownership player;
	
	public void OnTriggerEnter2D(Collider2D other){
		// A ball parented to a player is being carried, so it passes through without effect.
		if (other.tag == "ball" && other.transform.parent == null) {
			MatchController match = transform.parent.gameObject.GetComponent<MatchController>();

			switch (type) {
				case Type.Win:
					match.Score(player);
					break;
				case Type.Portal:
					match.TraversePortal(player);
					break;
				case Type.Block:
					match.block(this.gameObject, other.gameObject);
					break;
			}
		}
	}

	public bool isHit() {
		return this.hit;
	}
	public void setHit(bool hit) {
		this.hit = hit;
	}

	public enum Type{
		Win,
		Portal,
		Block
	}

	public enum Ownership{
		Player1,
		Player2
	}


}
