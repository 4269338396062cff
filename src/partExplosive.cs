/*
 * Turns all four sides into inputs and has no outputs. Once the trap has landed and any input is
 * on, it spawns the explosion prefab at the part, sets it up with the trap's surfaceNormal, and
 * destroys the whole trap.
 */
using UnityEngine;

[System.Serializable]
public class partExplosive : MonoBehaviour
{
	public partCommon common;
	public Transform explosion;

	public void Start()
	{
		common = GetComponent<partCommon>();
		common.partType = "Bang";

		common.inputMap[0] = true;
		common.inputMap[1] = true;
		common.inputMap[2] = true;
		common.inputMap[3] = true;

		common.outputMap[0] = !common.inputMap[0];
		common.outputMap[1] = !common.inputMap[1];
		common.outputMap[2] = !common.inputMap[2];
		common.outputMap[3] = !common.inputMap[3];

		common.description = "I'm not even sure if this has a use.\nInput: Creates a cloud of fast metal fragments.";
	}

	public void Update()
	{
		if (!common.landed)
			return;

		if (common.anyInputActive())
		{
			// From here on, the field holds the spawned instance rather than the prefab.
			explosion = Instantiate(explosion, this.transform.position, this.transform.rotation) as Transform;
			explosion.GetComponent<effectExplosion>().setParameters(10, 50, 10, this.transform.parent.GetComponent<trapCommon>().surfaceNormal);
			explosion.GetComponent<effectExplosion>().explode();
			// Destroying the parent trap also removes this part and its siblings, so the blast
			// fires only once.
			Destroy(this.transform.parent.gameObject);
		}
	}

	public void Main() {}
}
