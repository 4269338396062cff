using UnityEngine;

/// <summary>
/// Fragments fly from the blast, spread evenly over the directions on the side the normal points to
/// (all directions for a zero normal). What a fragment hits first within range is pushed along it by
/// speed and takes speed as damage.
/// </summary>
[System.Serializable]
public class effectExplosion : MonoBehaviour
{
	public int fragments;
	public float speed;
	public float range;
	public Vector3 normal;

	public void setParameters(int fragments, float speed, float range, Vector3 normal)
	{
		this.fragments = fragments;
		this.speed = speed;
		this.range = range;
		this.normal = normal.normalized;
	}

	public void explode()
	{
		RaycastHit hit = new RaycastHit();

		for (int i = 0; i < fragments; i++)
		{
			// A spiral of evenly spread directions over the sphere; those behind the normal are mirrored
			// to its side.
			float height = 1 - 2 * (i + 0.5f) / fragments;
			float around = i * 2.39996f;
			Vector3 direction = new Vector3(Mathf.Cos(around) * Mathf.Sqrt(1 - height*height), height, Mathf.Sin(around) * Mathf.Sqrt(1 - height*height));

			if (Vector3.Dot(direction, normal) < 0)
				direction = direction - normal * 2 * Vector3.Dot(direction, normal);

			if (!Physics.Raycast(this.transform.position, direction, out hit, range))
				continue;

			if (hit.rigidbody)
				hit.rigidbody.AddForce(direction * speed, ForceMode.Impulse);

			charCommon character = hit.transform.GetComponent<charCommon>();
			if (character)
				character.damage(speed);
		}
	}

	public void Main() {}
}
