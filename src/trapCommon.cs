/*
 * Holds a thrown trap's landing state. On its first collision it removes the Rigidbody, plays a
 * sound, marks every child part landed so their logic starts, and sums the contact normals into
 * surfaceNormal for the laser and explosive parts. trapThrow marks the children thrown and
 * deselects them.
 */
using UnityEngine;

[System.Serializable]
public class trapCommon : MonoBehaviour
{
	public Vector3 surfaceNormal;
	public bool landed;
	
	public void Start()
	{
		surfaceNormal =  new Vector3(0,0,0);
	}
	
	public void Update()
	{
	
	}
	
	public void OnCollisionEnter(Collision collision)
	{
		// Only the first collision counts; later hits change nothing.
		if (landed)
			return;

		Destroy(this.rigidbody);
		AudioSource.PlayClipAtPoint(Resources.Load("Sounds/trapAttachLowSlow", typeof(AudioClip)) as AudioClip, this.transform.position);

		// Each direct child is read as a partCommon.
		for (int i = 0; i < this.transform.childCount; i++)
			this.transform.GetChild(i).GetComponent<partCommon>().landed = true;

		// The sum is not normalized: two contacts of (0,1,0) give (0,2,0).
		for (int i = 0; i < collision.contacts.Length; i++)
			surfaceNormal += collision.contacts[i].normal;

		landed = true;
	}

	public void trapThrow()
	{
		// Deselecting the parts on throw clears their red tint and the description box.
		for (int i = 0; i < this.transform.childCount; i++)
		{
			this.transform.GetChild(i).GetComponent<partCommon>().thrown = true;
			this.transform.GetChild(i).GetComponent<partCommon>().selected = false;
		}
	}

	public void Main() {}
}
