/*
 * After every frame's movement, sets this object's x to the main camera's x scaled by percent,
 * keeping its own y and z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BackGroundMove : MonoBehaviour {
	private Transform camera_tran;
	private Transform my_tran;
	public float percent;

	private void Awake() {
		camera_tran = Camera.main.transform;
		my_tran = transform;
	}

	private void LateUpdate() {
		my_tran.position = new Vector3(camera_tran.position.x * percent, my_tran.position.y, my_tran.position.z);
	}

}
