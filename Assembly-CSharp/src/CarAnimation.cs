/*
 * Moves an object along a looping path with DOTween. Start can begin an endless yoyo scale shake.
 * It then turns movePoints from offsets into world points, adding the start position as point 0,
 * and calls AutoGoNextPoint. That method chains a new DOMove through OnComplete, so the object
 * cycles through the points forever.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class CarAnimation : MonoBehaviour {
    
    public bool Shake = true;
    [Range(0.001f, 0.1f)]
    public float ShakeStrength = 0.015f;
    [Range(10,20)]
    public int Shakevibrato = 15;
    public bool Move = true;
    public bool Rot = true;
    [Range(1.0f, 5.0f)]
    public float speed = 1.0f;

    public Vector3[] movePoints;
    private int pointIdx;
    private float distance;

    void Start () {
        if (Shake) {
            transform.DOShakeScale (5,ShakeStrength,Shakevibrato,0,false).SetLoops (-1 ,LoopType.Yoyo);   
        }
        if (Move&&movePoints.Length>0) {
            // Example: start (5,0,0) with offsets [(1,0,0),(1,0,2)] becomes
            // [(5,0,0),(6,0,0),(6,0,2)].
            Vector3[] worldPoints =new Vector3[movePoints.Length + 1];
            worldPoints[0] = transform.position;
            for (int i = 0; i < movePoints.Length; i++) {
                worldPoints [i+1] = movePoints [i] + transform.position;
            }
            movePoints = worldPoints;
            for(int i=1;i<movePoints.Length;i++){
                distance += Vector3.Distance(movePoints[i-1],movePoints[i]);
            }
            AutoGoNextPoint();
        }
    }
    private void AutoGoNextPoint(){
        // pointIdx starts at 0, which is the start position, so the first move goes to index 1;
        // after the last point it wraps back to the start.
        pointIdx ++;
        if (pointIdx >= movePoints.Length) {
            pointIdx = 0;
        }
        // Duration is distance divided by speed, so the speed stays the same on every leg: 4 units
        // at speed 2 takes 2 seconds.
        transform.DOMove (movePoints[pointIdx], Vector3.Distance(movePoints[pointIdx],transform.position)/speed) .SetEase (Ease.Linear).OnComplete (delegate {
			AutoGoNextPoint();}
        );
        if (Rot) {
            // Turns to face the new target over 0.25s while the move tween runs.
            transform.DOLocalRotate (Quaternion.LookRotation ((movePoints [pointIdx] - transform.position).normalized).eulerAngles, 0.25f).SetEase (Ease.Linear);
        }
    }
}
