/*
 * Runs an enemy through patrol, spot and chase states held in a string. Start picks four random
 * "NavNode" positions, and patrol cycles through them using charNav. The player is noticed inside
 * a cone with no layer 9 geometry in between. Spotting fills a timer while the player stays
 * visible, which leads to a chase toward the player or the last seen point, a kill in melee range,
 * and a return to patrol after a search timeout. Every frame the enemy faces navDest and is pushed
 * forward while moving.
 */
using UnityEngine;

public class botCommon : MonoBehaviour{
	public int walkSpeed = 1;
	public int walkForce =  500;

	public Vector3 direction;
	public Vector3 navDest;
	public Transform player;
	//Modes:
	//1. patrol - normal state: moves to target waypoints
	//2. spot - when player is spotted. waits X time until next state
	//3. chase - moves to player if seen, otherwise goes to last seen position and scans around
	public string mode;
	public Vector3[] patrolPoints;
	/// <summary>
	/// Start overwrites this with 4.
	/// </summary>
	public int patrolPointCount;
	public int currentPatrolIndex;
	public Light mySpotlight;
	
	public float spotTime;
	public float spotTimeElapsed;
	public float spotAngle;
	public float spotDistance;
	public float searchTime;
	public float searchTimeElapsed;
	public float lostPlayerScanDist;
	
	public float chaseDrag;
	public float normalDrag;
	
	public bool moving;
	
	public Vector3 lastSawPlayer;
	
	public float killDistance;
	
	public void Start () {
		var navObjs = GameObject.FindGameObjectsWithTag("NavNode");
		direction = new Vector3(1,0,0);
		player = GameObject.Find("Player").transform;
		mode = "patrol";
		patrolPointCount = 4;
		patrolPoints = new Vector3[patrolPointCount];
		currentPatrolIndex = 0;
		
		spotTime = 1.5f;
		spotTimeElapsed = 0;
		
		spotAngle = 60;
		
		chaseDrag = 2;
		normalDrag = 3;
		
		moving = true;
		
		searchTime = 3;
		searchTimeElapsed = 0;
		
		lostPlayerScanDist = 1;
		
		spotDistance = 5f;
		
		killDistance = 1f; //melee range
		
		
		Random.seed = (int)System.DateTime.Now.Ticks;
		for(int i=0; i < patrolPointCount; i++) {
			// Index is Round(value*(n-1)), e.g. five nodes and value 0.6 give round(2.4) = 2;
			// points may repeat.
			patrolPoints[i] = navObjs[(int)Mathf.Round(Random.value*(navObjs.Length-1))].transform.position;
		}
		
		// Starting as done makes the first patrol frame request a destination; the index is
		// incremented first, so point 0 comes last.
		GetComponent<charNav>().navDone = true;
		
	}
	
	public void Update () {
		
		
		//Check if can see player if patrolling
		//SpotTime
		//Chase (until player is dead/long enough)
		//Search after losing sight
		//return to habitat state

		if(mode == "patrol"){
			spotTimeElapsed = 0;
			
			var towardsPlayer = player.position - transform.position;
			// Seen means within half of spotAngle (30° of 60), no layer 9 collider on the line,
			// and closer than spotDistance.
			if(Vector3.Angle(towardsPlayer, transform.forward) < (spotAngle/2) && !Physics.Linecast(player.position, transform.position, 1 << 9) && towardsPlayer.magnitude < spotDistance){
				mode = "spot";
			}
			else if(GetComponent<charNav>().navDone){
				Debug.Log("Arrived at node, getting a new one");
				currentPatrolIndex = (currentPatrolIndex+1)%patrolPointCount;
				GetComponent<charNav>().setDestination(patrolPoints[currentPatrolIndex]);
			}
			navDest = GetComponent<charNav>().getNextNavDest();
		}else if(mode == "spot"){
			
			// Stopping here zeroes velocity below; only leaving the spot state sets moving back to
			// true.
			moving = false;
			
			if(!Physics.Linecast(player.position, transform.position, 1 << 9)){			
				spotTimeElapsed+= Time.deltaTime;
				navDest = player.position;
			}else{
				// While blocked the timer drains, and dropping below zero returns to patrol.
				spotTimeElapsed -= Time.deltaTime;
			}
			
			
			if(spotTimeElapsed > spotTime){
				spotTimeElapsed = 0;
				GetComponent<charNav>().setDestination(player.position);
				navDest = GetComponent<charNav>().getNextNavDest();
				mode = "chase";
				moving = true;
			}else if(spotTimeElapsed < 0){
				spotTimeElapsed = 0;
				mode = "patrol";
				moving = true;
			}
			
			if(spotTimeElapsed > 0){
				// The light narrows as the timer fills, e.g. 0.75 of 1.5 seconds gives 0.5 × 60 =
				// 30°.
				mySpotlight.spotAngle = ((spotTime-spotTimeElapsed)/spotTime)*spotAngle;
			}else{
				mySpotlight.spotAngle = spotAngle;
			}
		}else if(mode == "chase"){
			rigidbody.drag = chaseDrag;
			if(!Physics.Linecast(player.position, transform.position, 1 << 9)){
				lastSawPlayer = player.position;
				navDest = lastSawPlayer;
				
				searchTimeElapsed = 0;
				
				if((player.position - transform.position).magnitude < killDistance){
					// 1000 damage is applied when the player is in sight and within killDistance.
					player.transform.GetComponent<charCommon>().damage(1000);
				}
				
			}else{
				// Out of sight, the destination is reset to the last seen position each frame.
				GetComponent<charNav>().setDestination(lastSawPlayer);
				if((transform.position-lastSawPlayer).magnitude < lostPlayerScanDist){
					rigidbody.AddTorque(Vector3.left * 0.1f);
				}
				
				searchTimeElapsed += Time.deltaTime;
				// The search timer resets whenever the player is seen, so 3 seconds of continuous
				// loss are needed before patrolling again.
				if(searchTimeElapsed > searchTime){
					mode = "patrol";
					rigidbody.drag = normalDrag;
					searchTimeElapsed = 0;
				}
			}
		}
		
		// Facing is forced toward navDest every frame, including any height difference.
		transform.rotation = Quaternion.LookRotation(navDest-transform.position);
		
		if(moving){
			// Force is added only while speed is at or below walkSpeed.
			if (!(rigidbody.velocity.magnitude > walkSpeed ))
		    	rigidbody.AddForce (transform.forward*walkForce);
		}else{
			rigidbody.velocity = new Vector3(0,0,0);
		}
	}
}
