/*
 * Moves a rigidbody player with axis input and aims with the cursor projected onto the ground
 * plane. Right click swaps the world camera for the trap and parts cameras, and the parts camera
 * scrolls along z while the cursor rests in the top or bottom tenth of the screen's left fifth.
 * Releasing the left button moves every part tagged "Assembled" into a new trap body and throws it
 * toward the cursor, leaving a copy of each part in its old place. F5 and F6 hand off to the
 * "SaveLoad" object.
 */
using UnityEngine;

public class KB_Control : MonoBehaviour{

	public float moveForce = 20f;
	public float speedCap = 20f;
	public Camera worldCam;
	public Camera trapCam;
	public Camera partsCam;
	public Transform trapHolder;
	/// <summary>
	/// Z bounds for parts camera scrolling; steps of 0.1 can overshoot by up to 0.1, e.g. z 192.05
	/// passes the check and becomes 191.95.
	/// </summary>
	public int partsCamMaxLimit = 208;
	public int partsCamMinLimit = 192;
	public int trapThrowForce = 50;
	public bool cameraMode = true;
	
   public void  Start (){
		worldCam.enabled = true;
		trapCam.enabled = false;
		partsCam.enabled = false;
	}
	
   public void  Update (){
		
		// The cursor is projected into the world, made relative to the player and flattened to
		// y = 0, so aiming and throwing stay horizontal until the upward lift is added.
		Vector3 mouseDirection = worldCam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
		mouseDirection = mouseDirection - this.transform.position;
		mouseDirection.y = 0;
	
	
	//switch camera modes
	if(Input.GetMouseButtonDown(1)){
			// World camera and the trap and parts pair stay mutually exclusive.
			cameraMode = !cameraMode;
			worldCam.enabled = cameraMode;
			trapCam.enabled = !cameraMode;
			partsCam.enabled = !cameraMode;
		}
	
	//scroll partscam up & down if it's active
	
	if(partsCam.enabled){
		//upscroll
		if(Input.mousePosition.y < (Screen.height*0.1f) && Input.mousePosition.y > 0 && partsCam.transform.position.z > partsCamMinLimit && Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width*0.2f){
			var pos = partsCam.transform.position;
			pos.z -= .1f;
			partsCam.transform.position = pos;
		//downscroll
		}else if(Input.mousePosition.y > (Screen.height-Screen.height*0.1f) && Input.mousePosition.y < Screen.height && partsCam.transform.position.z < partsCamMaxLimit && Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width*0.2f){
			var pos = partsCam.transform.position;
			pos.z += .1f;
			partsCam.transform.position = pos;
		}
	}
	
	
	
	    if (Input.GetMouseButton(0)){
	        // Returning exits Update, so the throw and the F5/F6 checks are skipped on this frame
	        // too.
	        if(!worldCam.enabled) return;
	        Debug.DrawRay(this.transform.position,mouseDirection);
	    }
	if (Input.GetMouseButtonUp(0)){
			if(!worldCam.enabled) return;
			// Gathered before the loop, because the loop renames and retags the originals.
			var assembledGameObjs = GameObject.FindGameObjectsWithTag("Assembled");
	       	Transform trapClone = null;
			Transform boardCopy = null;
			Transform trapCloneChild = null;
			//erstelle einen Trap-Koerper fuer die auszuwerfende Falle
			trapClone = (Transform)Object.Instantiate(trapHolder, this.transform.position + mouseDirection.normalized * 0.5f, this.transform.rotation);
			
			int i;
			for (i = 0; i < assembledGameObjs.Length; i++){
				trapCloneChild = assembledGameObjs[i].transform.parent;
				// The copy stays where the original was, and its child still carries the
				// "Assembled" tag.
				boardCopy = (Transform)Object.Instantiate(trapCloneChild, trapCloneChild.transform.position, trapCloneChild.transform.rotation);
				boardCopy.gameObject.name = "TrapComponent";
				
				// Settings are copied element by element from the original, bounded by the copy's
				// array length.
				for (int j = 0; j < boardCopy.GetComponent<partCommon>().adjustableSettings.Length; j++){
					boardCopy.GetComponent<partCommon>().adjustableSettings[j] = trapCloneChild.GetComponent<partCommon>().adjustableSettings[j];
				}
				// Retagging the original means the search below finds only the copies left behind.
				trapCloneChild.Find("Assembled").tag = "Throwing";
				trapCloneChild.Find("Assembled").name = "Throwing";
				trapCloneChild.transform.parent = trapClone;
				trapCloneChild.transform.localPosition = new Vector3(0,0,0);
				// Each part is shrunk to a tenth inside the trap body.
				trapCloneChild.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			}
					
			assembledGameObjs = GameObject.FindGameObjectsWithTag("Assembled");
			
			for(i=0; i < assembledGameObjs.Length; i++){
				// Each copy left behind reruns its adjacency scan.
				assembledGameObjs[i].transform.parent.GetComponent<partCommon>().adjacentScan();
			}
			
			trapClone.transform.GetComponent<trapCommon>().trapThrow();
			// Throw force is horizontal toward the cursor plus half as much upward, e.g. 50
			// forward and 25 up.
			trapClone.rigidbody.AddForce(mouseDirection.normalized * trapThrowForce + Vector3.up*trapThrowForce/2f);			

		
			AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sounds/trapThrow", typeof(AudioClip)), this.transform.position);
	    }
	    if(Input.GetKeyDown(KeyCode.F5)){
	    	GameObject.Find("SaveLoad").GetComponent<objSaveLoad>().saveGameState();
	    }
	    if(Input.GetKeyDown(KeyCode.F6)){
	    	GameObject.Find("SaveLoad").GetComponent<objSaveLoad>().loadGameState(1);
	    }
	}
	
	
   public void  FixedUpdate (){
		var moveHorizontal = Input.GetAxis ("Horizontal") * moveForce;
		var moveVertical = Input.GetAxis ("Vertical") * moveForce;
		
		// Force is added only while speed is at or below speedCap and the trap camera is off.
		if (!(rigidbody.velocity.magnitude > speedCap) && trapCam.enabled == false)
			rigidbody.AddForce (moveHorizontal, 0, moveVertical);	
	}
}
