using UnityEngine;

/// <summary>
/// Bobs the object up and down around its start position.
/// </summary>
public class WaterBob : MonoBehaviour {

	// The height of the effect.
	[SerializeField]
	private float height = 0.1f;

	// The period of the effect.
	[SerializeField]
	private float period = 1f;

	private Vector3 initialPosition;
	private float offset;

	void Awake () {
		initialPosition = transform.localPosition;
		// Random phase in -1..1 so copies don't move in sync.
		offset = 1 - Random.value * 2;
	}

	void Update () {
        // period works as angular speed: larger values bob faster, e.g. period 1 repeats about
        // every 6.28 seconds.
        transform.localPosition = initialPosition - Vector3.up * Mathf.Sin((Time.time + offset) * period) * height;
	}
}
