/*
 * Turns a part into a proximity sensor: inputs on S and W, outputs on N and E. While landed and
 * any input is on, it checks a sphere around the part. Outputs are on when any collider in it has
 * a "Proxtrigger" child, and off otherwise. W and S set the radius (0 to 100, default 1) while the
 * part is selected.
 */
using UnityEngine;

[System.Serializable]
public class partProx : MonoBehaviour
{
	public partCommon common;

	public float range;

	public void Start()
	{
		common = GetComponent<partCommon>();
		common.partType = "Proximity";

		common.inputMap[0] = false;
		common.inputMap[1] = false;
		common.inputMap[2] = true;
		common.inputMap[3] = true;

		common.outputMap[0] = !common.inputMap[0];
		common.outputMap[1] = !common.inputMap[1];
		common.outputMap[2] = !common.inputMap[2];
		common.outputMap[3] = !common.inputMap[3];

		if (common.adjustableSettings[0] == 0)
			common.adjustableSettings[0] = 1;

		common.description = "This part is very particular about its personal space.\nInput: Activates the sensor field.\nOutput: Turns on when something enters the field.";
		common.settingsDescription = "W/S adjust range: " + common.adjustableSettings[0];
	}
	
	public void Update()
	{
		if (common.selected)
		{
			if (Input.GetKeyDown("w"))
			{	
				if (common.adjustableSettings[0] < 100)
					common.adjustableSettings[0] = common.adjustableSettings[0] + 1;	}
			
			if (Input.GetKeyDown("s"))
			{
				if (common.adjustableSettings[0] > 0)
					common.adjustableSettings[0] = common.adjustableSettings[0] - 1;	}

			common.settingsDescription = "W/S adjust range: " + common.adjustableSettings[0];
		}	

		// performs a spherical collider scan within the adjustable range. if a proximity trigger is inside... perform!

		if (!common.landed)
			return;

		// With no input on, the method returns before the scan, so the outputs keep their last
		// state.
		if (!common.anyInputActive())
			return;

		// The radius is setting 0: with 3, any collider within 3 units is checked.
		Collider[] hitColliders = Physics.OverlapSphere(common.transform.position, common.adjustableSettings[0]);
		bool somethingDetected = false;

		for (int i = 0; i < hitColliders.Length; i++)
		{
			if (hitColliders[i].transform.Find("Proxtrigger"))
			{	common.allOutputs(true);	somethingDetected = true;	}
		}

		// Outputs go off only after every collider was checked without a match.
		if (!somethingDetected) common.allOutputs(false);

		if (common.activated)
		{
		}
	}
	
	public void Main() {}
}
