/*
 * A clock part with inputs on N and S and outputs on E and W. It starts timing on its first landed
 * frame and, after threshold (5) seconds, turns its outputs on for good; its inputs have no
 * effect.
 */
using UnityEngine;

[System.Serializable]
public class partTimer : MonoBehaviour
{
	public partCommon common;
	
	public float threshold;
	public float started;
	
	public void Start()
	{
		common = GetComponent<partCommon>();
		common.partType = "Timer";
		
		common.inputMap[0] = true;
		common.inputMap[1] = false;
		common.inputMap[2] = true;
		common.inputMap[3] = false;
		
		common.outputMap[0] = false;
		common.outputMap[1] = true;
		common.outputMap[2] = false;
		common.outputMap[3] = true;
		
		threshold = 5;
		started = 0;
	}

	public void Update()
	{
		if (!common.landed)
			return;

		// 0 stands for "not started": landing at 12 s turns the outputs on just after 17 s.
		if (started == 0)
			started = Time.time;

		if (Time.time - started > threshold)
			common.allOutputs(true);
		if (common.anyInputActive())
		{

		}
	}

	public void Main() {}
}
