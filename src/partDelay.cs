/*
 * Counts time while any input is on and then latches its N and E outputs on. Inputs are on S and
 * W. outVal flips every tickRate (0.5 s), and each false-to-true flip adds one to counter, so the
 * count rises about once a second. W and S adjust the setting within 0 to 100 while the part is
 * selected.
 */
using UnityEngine;

[System.Serializable]
public class partDelay : MonoBehaviour
{
	public partCommon common;
	
	public int counter;
	
	public int threshold;
	public bool edgeCheck;

	public float lastTick;
	public bool outVal;
	
	public float tickRate = 0.5f;
	
	public void Start()
	{
		common = GetComponent<partCommon>();
		common.partType = "Delay";
		
		common.inputMap[0] = false;
		common.inputMap[1] = false;
		common.inputMap[2] = true;
		common.inputMap[3] = true;
		
		common.outputMap[0] = !common.inputMap[0];
		common.outputMap[1] = !common.inputMap[1];
		common.outputMap[2] = !common.inputMap[2];
		common.outputMap[3] = !common.inputMap[3];
		
		counter = 0;
		edgeCheck = false;
		outVal = false;

		if (common.adjustableSettings[0] == 0)
			common.adjustableSettings[0] = 1;
		
		common.description = "Delays the passthrough of activation for the specified number of seconds.";
		common.settingsDescription = "W/S adjust threshold: " + common.adjustableSettings[0];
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

			common.settingsDescription = "W/S adjust threshold: " + common.adjustableSettings[0];
		}	

		if (!common.landed)
			return;
		
		if (common.anyInputActive())
		{
			// lastTick starts at 0, so the first flip comes on the first frame with an input on,
			// once Time.time is past 0.5.
			if (Time.time - tickRate > lastTick)
			{	
				outVal = !outVal;
				// The tick plays only on the flip to true, once per counted second.
				if (outVal)
					AudioSource.PlayClipAtPoint(Resources.Load("Sounds/partClockTick", typeof(AudioClip)) as AudioClip, this.transform.position);
				lastTick = Time.time;
			}

			if (outVal)
			{
				if (!edgeCheck)
				{
					edgeCheck = true;
					counter++;
				}	
			}

			// Clearing edgeCheck on the low half lets the next flip to true count. With setting 2,
			// counts come at 0, 1 and 2 s, and 3 > 2 latches.
			if (!outVal)
				edgeCheck = false;
		}
		
		// The first flip comes as soon as an input is on, so counter passes setting 0 (kept between 0
		// and 100 by the keys) once that many seconds have passed; then the outputs latch on.
		if (counter > common.adjustableSettings[0])
			common.allOutputs(true);
	}
	
	public void Main() {}
}
