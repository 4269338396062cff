/*
 * Runs one part on a build grid: a click selects it (first spawning a copy when it sits in the
 * parts tray), dragging snaps it to whole units under one of two cameras, and release either
 * deletes it over the tray or links it to adjacent assembled parts. Once the trap has landed,
 * Update copies each input slot from the facing output slot of the linked neighbour. Behaviour
 * scripts on the same object fill partType, inputMap and outputMap in their Start, read
 * anyInputActive and drive outputs through allOutputs. Awake must run first, since it creates the
 * arrays those scripts write into.
 */
using UnityEngine;

/// <summary>
/// Shared state for one grid part. The four-slot maps and links use indexes 0 = N, 1 = E, 2 = S, 3
/// = W, as numDirToPart maps them and OnGUI labels them.
/// </summary>
[System.Serializable]
public class partCommon : MonoBehaviour
{
	/// <summary>
	/// World-space gap between the part and the cursor at mouse-down, added back while dragging so
	/// the part keeps its grip point instead of jumping to the cursor.
	/// </summary>
	public Vector3 offset;
	/// <summary>
	/// True when the drag began right of the 20% screen split (the trap area), false when it began
	/// in the left tray strip; OnMouseDrag compares it with the current side.
	/// </summary>
	public bool offsetFromFlag;
	public Camera trapCamera;
	public Camera partsCamera;

	public Vector3 curPosition;

	public string partType;

	/// <summary>
	/// Pixel guess per character, used to size label rects: "Counter" has 7 characters, so its
	/// label is 56 by 22 px.
	/// </summary>
	public int charWidth = 8;
	public int charHeight = 22;

	/// <summary>
	/// Set by adjacentScan and kept two-way: when this part stores a neighbour as linkE, that
	/// neighbour stores this part as linkW.
	/// </summary>
	public partCommon linkN;
	public partCommon linkS;
	public partCommon linkE;
	public partCommon linkW;
	/// <summary>
	/// inputMap and outputMap say which slots may read or drive a signal; the two active maps hold
	/// the current on/off per slot.
	/// </summary>
	public bool[] inputMap;
	public bool[] outputMap;
	public bool[] activeInputMap;
	public bool[] activeOutputMap;
	public bool activated;
	public bool thrown;
	public bool landed;

	public bool selected;

	public string description;
	public string settingsDescription;

	/// <summary>
	/// Five slots; the behaviour scripts use only index 0 and treat 0 as not yet set.
	/// </summary>
	public float[] adjustableSettings;

	virtual public void Awake()
	{
		// All slots start false; each behaviour's Start then marks its own inputs and outputs,
		// which works because Unity runs Awake before Start.
		inputMap = new bool[] {false, false, false, false};
		outputMap = new bool[] {false, false, false, false};
		activeInputMap = new bool[] {false, false, false, false};
		activeOutputMap = new bool[] {false, false, false, false};

		partType = "Default";
		settingsDescription = string.Empty;

		thrown = false;
		landed = false;
		activated = false;
		selected = false;

		adjustableSettings = new float[] {0,0,0,0,0};
	}

	virtual public void Update()
	{
		// Red marks the single selected part; OnMouseDown clears the flag on the others.
		if (selected)
			this.renderer.material.SetColor("_Color", Color.red);
		else
			this.renderer.material.SetColor("_Color", Color.gray);

		// No signal moves until trapCommon marks the part landed on its first collision.
		if (!landed)
			return;

		for (int i = 0; i < 4; i++)
		{
			if (!inputMap[i])
				continue;

			// (i+2)%4 picks the facing side: input N (0) reads the neighbour's S output (2), and W
			// (3) reads its E (1). With no part linked on that side, the slot keeps its last
			// value.
			if (numDirToPart(i) != null)
				activeInputMap[i] = numDirToPart(i).activeOutputMap[(i+2)%4];
		}
	}

	virtual public bool anyInputActive()
	{
		for (int i = 0; i < 4; i++)
		{
			// Only input slots are written by Update, so a true here comes from a linked
			// neighbour's output.
			if (activeInputMap[i])
				return true;
		}

		return false;
	}

	/// <summary>
	/// Only slots marked as outputs change.
	/// </summary>
	virtual public void allOutputs(bool onOff)
	{
		for (int i = 0; i < 4; i++)
		{
			// Non-output slots stay false from Awake, so a neighbour reading them never sees a
			// signal.
			if (outputMap[i])
				activeOutputMap[i] = onOff;
		}
	}

	/// <summary>
	/// Any value other than 0 to 3 returns null.
	/// </summary>
	virtual public partCommon numDirToPart(int num)
	{
		switch (num)
		{
			case 0: return linkN;
			case 1: return linkE;
			case 2: return linkS;
			case 3: return linkW;
		}

		return null;
	}

	virtual public void OnMouseDown()
	{
		// Clicks count only while the trap camera is on; drag, release and the labels have the
		// same guard.
		if (!trapCamera.enabled)
			return;

		GameObject[] assemblies = GameObject.FindGameObjectsWithTag("Assembled");
		GameObject[] partBag = GameObject.FindGameObjectsWithTag("PartBag");
		
		// A "PartBag" child marks a tray original. The copy stays in the tray as the new original,
		// and renaming this object's marker to "Assembled" turns the dragged object into an
		// assembled part.
		if (this.transform.Find("PartBag"))
		{
			// copy the whole thing, and change its name to what it is.
			Instantiate(this.gameObject, this.transform.position, this.transform.rotation);
			this.transform.Find("PartBag").tag = "Assembled";
			this.transform.Find("PartBag").name = "Assembled";
		}

		// The grip offset is taken in the trap camera's space even for tray parts.
		offset = gameObject.transform.position - trapCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

		// The left fifth of the screen is the tray: on a 1000 px wide screen, x below 200 counts
		// as tray.
		if (Input.mousePosition.x < Screen.width * 0.2f)
			offsetFromFlag = false;
		else
			offsetFromFlag = true;

		// The tags sit on marker children, so the partCommon is read from each marker's parent.
		foreach (GameObject curr in assemblies)
		{	curr.transform.parent.GetComponent<partCommon>().selected = false;	}
	
		foreach (GameObject curr in partBag)
		{	curr.transform.parent.GetComponent<partCommon>().selected = false;	}

		selected = true;
	}

	virtual public void OnMouseDrag()
	{
		if (!trapCamera.enabled)
			return;

		Vector3 offsetConversion = new Vector3();

		bool overTrapArea;

		if (Input.mousePosition.x < Screen.width * 0.2f)
			overTrapArea = false;
		else
			overTrapArea = true;

		// The two cameras look at different places, so crossing the split shifts the position:
		// trap to tray uses the gap between the cameras, tray to trap uses the parts camera minus
		// the trap-camera point at the tray strip's centre (10% width, half height); staying on
		// one side needs no shift.
		if (offsetFromFlag && !overTrapArea)
			offsetConversion = trapCamera.transform.position - partsCamera.transform.position;
		else if (!offsetFromFlag && overTrapArea)
			offsetConversion = partsCamera.transform.position - trapCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.1f, Screen.height/2, 0));
		else
			offsetConversion = new Vector3(0,0,0);

		// if "assembled" child is a child of this object...

		if (this.transform.Find("Assembled"))	// if we're moving an already cloned part
			curPosition = trapCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0)) + offset - offsetConversion;
		else
			curPosition = partsCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0)) + offset - offsetConversion;

		// Height is pinned at 7.5, and the rounding below turns it into 8.
		curPosition.y = 7.5f;

		// Snapping x and z to whole units (3.6 becomes 4) puts neighbours exactly 1 apart, within
		// reach of adjacentScan's 1-unit rays.
		curPosition.x = Mathf.RoundToInt(curPosition.x);
		curPosition.y = Mathf.RoundToInt(curPosition.y);
		curPosition.z = Mathf.RoundToInt(curPosition.z);

		this.transform.position = curPosition;
	}

	virtual public void OnMouseUp()
	{
		if (!trapCamera.enabled)
			return;

		// An assembled part dropped back over the tray is removed instead of linked.
		if (this.transform.Find("Assembled"))	// if we're moving an already cloned part
		{
			if (Input.mousePosition.x < Screen.width * 0.2f)
			{// destroy this assembled part object.
				Destroy(transform.gameObject);
				return;
			}	
		}

		// A part dropped in the trap area, or a tray part dropped anywhere, relinks at its new
		// cell.
		adjacentScan();
	}

	virtual public void adjacentScan()
	{
		// Four 1-unit rays: right is E, left is W, forward is N, back is S. A hit links both parts
		// only when the hit part has an "Assembled" marker. A hit on a tray part leaves the old
		// link as it was.
		RaycastHit hit = new RaycastHit();
		partCommon hitPart = null;

		bool linkSuccess = false;
		bool linkBreak = false;

		if (Physics.Raycast(new Ray(this.transform.position, Vector3.right), out hit, 1))
		{
			hitPart = hit.transform.gameObject.GetComponent<partCommon>();
			if (hitPart.transform.Find("Assembled"))
			{
				linkE = hitPart;
				linkE.linkW = this;	
				linkSuccess = true;		
			}
		}
		else
		{
			// When nothing lies in that direction, the old neighbour's back-link is cleared first,
			// so neither side keeps a half link.
			if (linkE)
			{
				linkE.linkW = null;
				linkBreak = true;
			}
			
			linkE = null;
		}

		if (Physics.Raycast(new Ray(this.transform.position, -Vector3.right), out hit, 1))
		{
			hitPart = hit.transform.gameObject.GetComponent<partCommon>();
			if (hitPart.transform.Find("Assembled"))
			{
				linkW = hitPart;
				linkW.linkE = this;
				linkSuccess = true;
			}
		}
		else
		{
			if (linkW)
			{
				linkW.linkE = null;
				linkBreak = true;
			}

			linkW = null;
		}
		
		if (Physics.Raycast(new Ray(this.transform.position, Vector3.forward), out hit, 1))
		{
			hitPart = hit.transform.gameObject.GetComponent<partCommon>();
			if (hitPart.transform.Find("Assembled"))
			{
				linkN = hitPart;
				linkN.linkS = this;
				linkSuccess = true;
			}
		}
		else
		{
			if (linkN)
			{
				linkN.linkS = null;
				linkBreak = true;
			}

			linkN = null;
		}

		if (Physics.Raycast(new Ray(this.transform.position, -Vector3.forward), out hit, 1))
		{
			hitPart = hit.transform.gameObject.GetComponent<partCommon>();
			if (hitPart.transform.Find("Assembled"))
			{
				linkS = hitPart;
				linkS.linkN = this;
				linkSuccess = true;
			}
		}
		else
		{
			if (linkS)
			{
				linkS.linkN = null;
				linkBreak = true;
			}

			linkS = null;
		}

		// Attach and detach sounds can both play in one scan, each at the Player object's
		// position.
		if (trapCamera.enabled)
		{
			if (linkSuccess)
				AudioSource.PlayClipAtPoint(Resources.Load("Sounds/partAttachClick", typeof(AudioClip)) as AudioClip, GameObject.Find("Player").transform.position);
			if (linkBreak)
				AudioSource.PlayClipAtPoint(Resources.Load("Sounds/partDetachClick", typeof(AudioClip)) as AudioClip, GameObject.Find("Player").transform.position);
		}
	}

	virtual public void OnGUI()
	{
		if (!trapCamera.enabled)
			return;

		Vector3 screenPoint = new Vector3();

		// Tray parts are projected through the parts camera, and all others through the trap
		// camera.
		if (this.transform.Find("PartBag"))
			screenPoint = partsCamera.WorldToScreenPoint(this.transform.position);
		else
			screenPoint = trapCamera.WorldToScreenPoint(this.transform.position);

		// The N and S labels sit 34 px above and below the name.
		float labelSpacing = 34;

		// Saved because RotateAroundPivot changes GUI.matrix for every later draw call.
		Matrix4x4 currentMatrix = GUI.matrix;
		
		GUIStyle middleAligned = new GUIStyle("label");
		middleAligned.alignment = TextAnchor.MiddleCenter;

		// print type of part where this part is within the camera range.
		GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2), (partType.Length * charWidth), charHeight), partType, middleAligned);

		// GUI y runs down from the top, so the rect uses Screen.height minus the projected y;
		// minus the spacing puts N above the name.
		if (inputMap[0])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) - labelSpacing, (partType.Length * charWidth), charHeight), "In", middleAligned);
		if (outputMap[0])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) - labelSpacing, (partType.Length * charWidth), charHeight), "Out", middleAligned);

		if (inputMap[2])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) + labelSpacing, (partType.Length * charWidth), charHeight), "In", middleAligned);
		if (outputMap[2])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) + labelSpacing, (partType.Length * charWidth), charHeight), "Out", middleAligned);

		// perform east/west

		GUIUtility.RotateAroundPivot(90f, new Vector2(screenPoint.x, Screen.height - screenPoint.y));

		// After the 90° turn about the part's centre, the "above" rect lands to the right (E, slot
		// 1) and the "below" rect to the left (W, slot 3).
		if (inputMap[1])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) - labelSpacing, (partType.Length * charWidth), charHeight), "In", middleAligned);
		if (outputMap[1])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) - labelSpacing, (partType.Length * charWidth), charHeight), "Out", middleAligned);
		
		if (inputMap[3])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) + labelSpacing, (partType.Length * charWidth), charHeight), "In", middleAligned);
		if (outputMap[3])
			GUI.Label(new Rect(screenPoint.x - partType.Length*charWidth/2, Screen.height - screenPoint.y - (charHeight/2) + labelSpacing, (partType.Length * charWidth), charHeight), "Out", middleAligned);

		// Restoring the matrix keeps the description box unrotated.
		GUI.matrix = currentMatrix;

		middleAligned.alignment = TextAnchor.LowerLeft;

		// The selected part's text goes in a 350 by 100 box near the bottom-right corner.
		if (selected)
			GUI.Label(new Rect(Screen.width - 370, Screen.height-100, 350, 100), description + "\n" + settingsDescription, middleAligned);
	}

	virtual public void Main() {}
}
