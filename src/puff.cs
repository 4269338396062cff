/*
 * Drifts its object up and along +z by 0.001 per frame, so speed depends on frame rate, and
 * destroys the root object one second after Start.
 */
using UnityEngine;

[System.Serializable]
public class puff : MonoBehaviour
{
	public float driftSpeed;

	public void Start ()
	{
		driftSpeed = 0.001f;
		Destroy(this.transform.root.gameObject, 1.0f);
	}

	public void Update ()
	{
		Vector3 position = transform.position;
		position.z += driftSpeed;
		position.y += driftSpeed;
		transform.position = position;
	}

	public void Main() {}
}
