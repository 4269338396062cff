/*
 * A signal source with no inputs and all four sides as outputs; from the first landed frame it
 * turns every output on and keeps them on.
 */
using UnityEngine;

[System.Serializable]
public class partLand : MonoBehaviour
{
	public partCommon common;

	public void Start()
	{
		common = GetComponent<partCommon>();

		common.partType = "Land";

		common.inputMap[0] = false;
		common.inputMap[1] = false;
		common.inputMap[2] = false;
		common.inputMap[3] = false;

		// All four map entries are false, so every side becomes an output.
		common.outputMap[0] = !common.inputMap[0];
		common.outputMap[1] = !common.inputMap[1];
		common.outputMap[2] = !common.inputMap[2];
		common.outputMap[3] = !common.inputMap[3];

		common.description = "Very good for activating your trap.\nOutput: Turns on when the trap attaches itself to something.";
	}

	public void Update()
	{
		if (!common.landed)
			return;

		common.allOutputs(true);
	}

	public void Main() {}
}
