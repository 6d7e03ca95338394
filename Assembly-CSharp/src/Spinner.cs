/*
 * Rotates the object every frame by EulersPerSecond scaled by frame time.
 */
using UnityEngine;

public class Spinner : MonoBehaviour {

	public Vector3 EulersPerSecond;
	
	void Update () {
		transform.Rotate(EulersPerSecond * Time.deltaTime);
	}
}
