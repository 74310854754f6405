/*
 * Moves the editor camera in world space from held keys, once per frame after Update, and only
 * while the controller allows interaction.
 */
using UnityEngine;

public class LevelEditorCamera : MonoBehaviour {
	// Public fields
	public float moveSpeed = 10f;
	public float ZoomSpeed = 200f;

	// private variables
	private LevelEditorController _controller;

	private void Start () {
		this._controller = FindObjectOfType<LevelEditorController> ();
	}

	private void LateUpdate () {
		if (!this._controller.AllowInteraction)
			return;

		this.Move (Space.World);
	}

	private void Move (Space relativeTo) {
		// if  hey key is bound to direction and set, move in that direction
		if (Input.GetKey (KeyCode.W) || (Input.GetKey(KeyCode.UpArrow))) {
			// Each step is moveSpeed times Time.deltaTime, so with moveSpeed 10 the camera travels
			// 10 units per second at any frame rate; holding opposite keys cancels out.
			transform.Translate (0, 0, moveSpeed * Time.deltaTime, relativeTo);
		}

		if (Input.GetKey (KeyCode.A) || (Input.GetKey(KeyCode.LeftArrow))) {
			transform.Translate (-moveSpeed * Time.deltaTime, 0, 0, relativeTo);
		}

		if (Input.GetKey (KeyCode.D) || (Input.GetKey(KeyCode.RightArrow))) {
			transform.Translate (moveSpeed * Time.deltaTime, 0, 0, relativeTo);
		}

		if (Input.GetKey (KeyCode.S) || (Input.GetKey(KeyCode.DownArrow))) {
			transform.Translate (0, 0, -moveSpeed * Time.deltaTime, relativeTo);
		}

		if (Input.GetKey (KeyCode.Q) || (Input.GetKey(KeyCode.PageUp))) {
			// Q or PageUp moves down the world Y axis, and E or PageDown moves up it.
			transform.Translate (0, -moveSpeed * Time.deltaTime, 0, relativeTo);
		}

		if (Input.GetKey (KeyCode.E) || (Input.GetKey(KeyCode.PageDown))) {
			transform.Translate (0, moveSpeed * Time.deltaTime, 0, relativeTo);
		}
		
	}
}
