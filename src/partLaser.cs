/*
 * Gives a part a beam: inputs on S and W, outputs on N and E. After landing, any input sets
 * activated for good. Each frame it then casts a ray along the trap's surfaceNormal. Outputs are
 * on only while that ray hits an object with a "Lasertrigger" child. The drawn line ends at the
 * hit point, or 100 normals out from the trap when nothing is hit.
 */
using UnityEngine;

[System.Serializable]
public class partLaser : MonoBehaviour
{
	public partCommon common;

	public float range;

	public bool beamCreated;
	public float rayClearance = 0.2f;
	public LineRenderer lineRenderer;

	public void Start()
	{
		common = GetComponent<partCommon>();
		common.partType = "Laser";

		common.inputMap[0] = false;
		common.inputMap[1] = false;
		common.inputMap[2] = true;
		common.inputMap[3] = true;

		common.outputMap[0] = !common.inputMap[0];
		common.outputMap[1] = !common.inputMap[1];
		common.outputMap[2] = !common.inputMap[2];
		common.outputMap[3] = !common.inputMap[3];

		common.description = "Emits a cool beam of light. Good for entertaining pets and creating traps.\nInput: Activate laser beam.\nOutput: Activated when laser beam interrupted.";
	}

	public void Update()
	{
		if (!common.landed)
			return;

		bool beamIntegrity = false;
		RaycastHit hit = new RaycastHit();

		// The line is built once, on the first landed frame; before that lineRenderer is null.
		if (!beamCreated)
			createBeam();

		// activated stays true once set, so the beam keeps running after the input goes off.
		if (common.anyInputActive())
			common.activated = true;

		if (!common.activated)
			lineRenderer.enabled = false;
		else
		{
			lineRenderer.enabled = true;

			// The ray starts rayClearance (0.2) units out along the normalized normal and runs
			// along the summed normal.
			if (Physics.Raycast(this.transform.position + (this.transform.parent.GetComponent<trapCommon>().surfaceNormal.normalized * rayClearance), this.transform.parent.GetComponent<trapCommon>().surfaceNormal, out hit))
			{
				if (hit.transform.Find("Lasertrigger"))
				{
					common.allOutputs(true);
					beamIntegrity = true;
				}

				if (beamCreated)
					lineRenderer.SetPosition(1, hit.point);
			}
			else if (beamCreated)
				lineRenderer.SetPosition(1, this.transform.parent.transform.position + (this.transform.parent.GetComponent<trapCommon>().surfaceNormal * 100));

			// Outputs go off on any frame the trigger is not hit.
			if (!beamIntegrity) 
				common.allOutputs(false);
		}
	}

	public void createBeam()
	{
		beamCreated = true;

		// The LineRenderer goes on the parent trap. Its start point is fixed at the trap's
		// position when the line is created; only point 1 moves afterwards.
		lineRenderer = transform.parent.gameObject.AddComponent<LineRenderer>();
		lineRenderer.SetWidth(0.05f, 0.05f);
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetPosition(0, this.transform.parent.transform.position);
		lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
		lineRenderer.SetColors(Color.red, Color.red);
	}

	public void Main() {}
}
