/*
 * Braces a pair of wheels against body roll on every physics step by pushing the two wheel
 * positions in opposite directions in proportion to the difference in their suspension
 * compression. The Rigidbody is cached once in Start, and FixedUpdate does nothing until the
 * Rigidbody and both wheels are set.
 */
using UnityEngine;

public class AntiRoll : MonoBehaviour 
{	
	public float antiRoll = 5000.0f;
	public WheelCollider WheelL;
	public WheelCollider WheelR;
	
	private Rigidbody myRigidbody;


	void Start () 
	{
		if(transform.GetComponent<Rigidbody>())
		{
			myRigidbody = transform.GetComponent<Rigidbody>();
		}
	}
	
	public void FixedUpdate () 
	{			
		if(myRigidbody == null || WheelL == null || WheelR == null)
		{
			return;
		}
		
		WheelHit hitWheel;
		
		// A wheel that is not touching the ground keeps 1, meaning its suspension counts as fully
		// extended.
		float travelL = 1.0f;
		float travelR = 1.0f;
		
		bool groundedL = WheelL.GetGroundHit(out hitWheel);
		if(groundedL){
			travelL = (-WheelL.transform.InverseTransformPoint(hitWheel.point).y - WheelL.radius) / WheelL.suspensionDistance;
		}
		
		bool groundedR = WheelR.GetGroundHit(out hitWheel);
		if(groundedR){
			travelR = (-WheelR.transform.InverseTransformPoint(hitWheel.point).y - WheelR.radius) / WheelR.suspensionDistance;
		}		
		
		// With travelL 0.2, travelR 0.6 and antiRoll 5000, this is -2000.
		var antiRollForce = (travelL - travelR) * antiRoll;
		
		if(groundedL){
			myRigidbody.AddForceAtPosition(WheelL.transform.up * -antiRollForce, WheelL.transform.position);
		}
		if(groundedR){
			myRigidbody.AddForceAtPosition(WheelR.transform.up * antiRollForce, WheelR.transform.position);
		}
	}
}
