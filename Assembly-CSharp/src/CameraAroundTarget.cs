/*
 * Mouse-driven camera control around a target, checked each frame unless the pointer is over a UI
 * element. Right-drag pans, left-drag orbits around target, and the scroll wheel moves the camera
 * along its view direction. AroundTargetParams holds the on/off switches and speeds for each of
 * these, and can be changed from code at runtime.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

// can change in code
[Serializable]
public class AroundTargetParams {
    //Rotate
    public bool AroundX=true;
    public bool AroundY=true;
    public float AroundSpeed=200f;
    //Move
    public bool MoveX=true;
    public bool MoveY =true;
    public float MoveSpeed=10f;
    //Zoom
    public bool Zoom=true;
    public float ZoomSpeed=50f;
}

public class CameraAroundTarget : MonoBehaviour
{
    public Transform target;
    public AroundTargetParams aroundTarget;

    void Update () {
        // Needs an EventSystem in the scene, because EventSystem.current is dereferenced every
        // frame.
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject ())
        {
            CameraTransform ();
            CameraZoom ();
        }
    }
    //Camera move or rotate
    void CameraTransform(){
        float mouseX = Input.GetAxis ("Mouse X");
        // The vertical axis is negated, so dragging up gives a negative value for both the forward
        // pan and the tilt below.
        float mouseY = -Input.GetAxis ("Mouse Y");

        if (Input.GetKey (KeyCode.Mouse1)) {
            if (aroundTarget.MoveX) {
                // Translate works in local space here, so horizontal panning follows the camera's
                // own left axis.
                transform.Translate (Vector3.left * (mouseX * aroundTarget.MoveSpeed) * Time.deltaTime);
            }
            if (aroundTarget.MoveY) {
                // The vertical pan moves along world Z rather than the camera's forward axis, so
                // it keeps to the same world direction whatever way the camera faces.
                transform.position += new Vector3 (0f, 0f, 1f) * (mouseY * aroundTarget.MoveSpeed) * Time.deltaTime;
            }
        }
        if (Input.GetKey (KeyCode.Mouse0)) {
            if(aroundTarget.AroundX){
                transform.RotateAround(target.transform.position, Vector3.up, mouseX*aroundTarget.AroundSpeed*Time.deltaTime );   
            }
            if (aroundTarget.AroundY) {
                // Tilting uses the camera's current right axis, so it always pitches toward or
                // away from the target, whatever the orbit yaw.
                transform.RotateAround (target.transform.position, transform.right, mouseY*aroundTarget.AroundSpeed*Time.deltaTime );
            }
        }
    }
	void CameraZoom(){
		if (aroundTarget.Zoom) {
			// Only the sign of the scroll value is used: each frame with scroll input moves
			// ZoomSpeed times deltaTime, however far the wheel turned.
			if (Input.GetAxis ("Mouse ScrollWheel") > 0) {
				transform.Translate (Vector3.forward * aroundTarget.ZoomSpeed * Time.deltaTime);
			}
			if (Input.GetAxis ("Mouse ScrollWheel") < 0) {
				transform.Translate (Vector3.forward * (-aroundTarget.ZoomSpeed) * Time.deltaTime);
			}
		}
	}
}
