/*
 * Makes a part count rising edges: inputs on S and W, outputs on N and E. When the count reaches
 * adjustableSettings[0], all outputs turn on and stay on. While the part is selected, the W and S
 * keys change that threshold within 0 to 100.
 */
using UnityEngine;

[System.Serializable]
public class partCounter : MonoBehaviour
{
	public partCommon common;

	public int counter;

	public int threshold;
	/// <summary>
	/// True while an input was already on, so a held signal counts only once.
	/// </summary>
	public bool edgeCheck;

	public void Start()
	{
		common = GetComponent<partCommon>();
		common.partType = "Counter";

		common.inputMap[0] = false;
		common.inputMap[1] = false;
		common.inputMap[2] = true;
		common.inputMap[3] = true;

		// Each side that is not an input becomes an output.
		common.outputMap[0] = !common.inputMap[0];
		common.outputMap[1] = !common.inputMap[1];
		common.outputMap[2] = !common.inputMap[2];
		common.outputMap[3] = !common.inputMap[3];

		counter = 0;
		edgeCheck = false;

		// 0 means unset and becomes 1; a threshold set from the keys can still reach 0.
		if (common.adjustableSettings[0] == 0)
			common.adjustableSettings[0] = 1;

		common.description = "Contains a tiny third-grade child.\nInput: Increase counter value by one.\nOutput: Activated when the counter reaches the threshold.";
		common.settingsDescription = "W/S adjust threshold: " + common.adjustableSettings[0];
	}

	public void Update()
	{
		if (common.selected)
		{
			if (Input.GetKeyDown("w"))
			{	
				// The threshold goes up to at most 100 and down to at least 0.
				if (common.adjustableSettings[0] < 100)
					common.adjustableSettings[0] = common.adjustableSettings[0] + 1;	}

			if (Input.GetKeyDown("s"))
			{
				if (common.adjustableSettings[0] > 0)
					common.adjustableSettings[0] = common.adjustableSettings[0] - 1;	}

			common.settingsDescription = "W/S adjust threshold: " + common.adjustableSettings[0];
		}	

		if (!common.landed)
			return;

		// Counting starts only after landing. With threshold 3, three separate on-pulses are
		// needed.
		if (common.anyInputActive())
		{
			if (!edgeCheck)
			{
				edgeCheck = true;
				counter++;
			}
		}
		else
			edgeCheck = false;

		// Nothing turns the outputs off again. With threshold 0, the check passes on the first
		// landed frame.
		if (counter >= common.adjustableSettings[0])
			common.allOutputs(true);
	}

	public void Main() {}
}
