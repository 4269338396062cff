/*
 * Drives a CharacterController from raw axis input relative to its own facing, turning the current
 * move direction toward the input direction at up to 200 degrees per second.
 */
using UnityEngine;

public class SomeValues : MonoBehaviour
{
	public void Start()
	{
	}

	public void Update()
	{
	}
}

public class Movement : MonoBehaviour
{	
	private CharacterController controller;
	
	public Texture2D texture;

	private Vector3 moveDirection = Vector3.zero;
	private Vector3 forward = Vector3.zero;
	private Vector3 right = Vector3.zero;

	public void Start()
	{
		texture = null;
	}
	
	public void Update () 
	{	
		forward = transform.forward;
		// Forward turned 90° about y, e.g. forward (0,0,1) gives right (1,0,0).
		right = new Vector3(forward.z, 0, -forward.x);
		
		var xAxis = Input.GetAxisRaw("Horizontal");
		var yAxis = Input.GetAxisRaw("Vertical");
		
		Vector3 targetDirection = xAxis * right + yAxis * forward;
	
		// The 1000 magnitude allowance lets the length match the target almost at once; only the
		// direction turns gradually.
		moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, 200.0f * Mathf.Deg2Rad * Time.deltaTime, 1000);
		
		Vector3 move = moveDirection * Time.deltaTime * 10;
		
		controller.Move(move);
	}

	public void Main()
	{
		// Update depends on the controller assigned here.
		controller = gameObject.GetComponent<CharacterController>();
	}
	
}
