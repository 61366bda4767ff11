/*
 * Simulates one raycast wheel. CarUpdate casts down from the wheel and turns the hit into
 * suspension, forward friction and sideways friction forces on the root rigidbody, then moves and
 * spins the wheel graphic. Slip values carry over between calls and feed back into friction.
 * Driven wheels pass force to MCar; undriven ones track their own speed.
 */
using UnityEngine;

[System.Serializable]
public class MWheel : MonoBehaviour
{
	public float mass;
	public float wheelRadius;
	public float suspensionRange;
	public float suspensionForce;
	public float suspensionDamp;
	public float compressionFrictionFactor;
	public float sidewaysFriction;
	public float sidewaysDamp;
	public float sidewaysSlipVelocity;
	public float sidewaysSlipForce;
	public float sidewaysSlipFriction;
	public float sidewaysStiffnessFactor;
	public float forwardFriction;
	public float forwardSlipVelocity;
	public float forwardSlipForce;
	public float forwardSlipFriction;
	public float forwardStiffnessFactor;
	public float slopeReduce;
	public float frictionSmoothing;

	private RaycastHit hit = new RaycastHit();
	private Rigidbody parent;
	private Transform graphic;
	private float wheelCircumference = 0;
	public float usedSideFriction;
	private float usedForwardFriction = 0;
	public float sideSlip;
	public float forwardSlip;
	public MCar car;

	public bool driven = false;
	public float speed = 0;
	public bool brake = false;
	public bool skidbrake = false;

	public LayerMask raycastLayers;

	public float positionSmoothing = 0.3f;
	
	public string debugDisplay;

	public float sidewaysDifference;

	public void Start()
	{
		// Start overwrites these inspector values, so only fields not reset here, such as
		// wheelRadius, suspensionRange and suspensionForce, keep their editor settings.
		mass = 1;
		suspensionDamp = 17;
		sidewaysFriction = 60;
		sidewaysDamp = 2;
		sidewaysStiffnessFactor = 0.3f;
		forwardFriction = 40;
		forwardSlipVelocity = 50;
		forwardSlipForce = 50;
		forwardSlipFriction = 5;
		forwardStiffnessFactor = 0.5f;
		slopeReduce = 0;
		raycastLayers = 12;
		wheelCircumference = 0;
		usedSideFriction = 0;
		usedForwardFriction = 0;
		sideSlip = 0;
		forwardSlip = 0;
		driven = false;
		speed = 0;
		positionSmoothing = 0.3f;

		parent = transform.root.rigidbody;
		graphic = transform.FindChild("Graphics");

		// Used in CarUpdate to turn linear speed into wheel spin.
		wheelCircumference = wheelRadius * Mathf.PI * 2;
	}

	public void CarUpdate()
	{
		float graphicStartHeight = graphic.position.y;

		Vector3 downDir = transform.TransformDirection(Vector3.down);

		if(Physics.Raycast(transform.position,downDir,out hit,suspensionRange + wheelRadius))
		{
			Vector3 relativeVelocity = transform.InverseTransformDirection(parent.GetPointVelocity(hit.point));
			// With suspensionRange 0.3 and wheelRadius 0.4 the ray is 0.7 long; a hit at 0.35
			// gives compression 0.5, and a hit at the ray's end gives 0.
			float compression = 1.0f - (hit.distance / (suspensionRange + wheelRadius));
			Vector3 suspension = -downDir * compression * suspensionForce;
			Vector3 suspensionVelocity = relativeVelocity;
			suspensionVelocity.z = suspensionVelocity.x = 0;
			Vector3 suspensionVelComponent = transform.TransformDirection(suspensionVelocity) * (suspensionDamp * -1);
			float forwardVelocity = relativeVelocity.z - speed;
			// Mathf.Lerp clamps its factor, so a forwardSlip of 1 or more gives pure
			// forwardSlipFriction.
			float currentForwardFriction = Mathf.Lerp(forwardFriction,forwardSlipFriction,forwardSlip * forwardSlip);
			float normalForwardFriction = Mathf.Lerp(currentForwardFriction,currentForwardFriction * compression,compressionFrictionFactor);
			// Eases toward the target friction: with a 0.02 fixed step and frictionSmoothing 0.1
			// it moves 20% of the way each call. Zero or less uses the target at once.
			usedForwardFriction = (frictionSmoothing > 0) ? Mathf.Lerp(usedForwardFriction,normalForwardFriction,Time.fixedDeltaTime / frictionSmoothing) : normalForwardFriction;
			Vector3 forwardForce = transform.TransformDirection(new Vector3(0,0,forwardVelocity * -1)) * usedForwardFriction;
			forwardSlip = Mathf.Lerp(forwardForce.magnitude / forwardSlipForce,forwardVelocity / forwardSlipVelocity,forwardStiffnessFactor);
			sidewaysDifference = relativeVelocity.x;
			float currentSidewaysFriction = Mathf.Lerp(sidewaysFriction,sidewaysSlipFriction,sideSlip * sideSlip);
			float normalSidewaysFriction = Mathf.Lerp(currentSidewaysFriction,currentSidewaysFriction * compression,compressionFrictionFactor);
			usedSideFriction = (frictionSmoothing > 0) ? Mathf.Lerp(usedSideFriction,normalSidewaysFriction,Time.fixedDeltaTime / frictionSmoothing) : normalSidewaysFriction;
			Vector3 sidewaysForce = transform.TransformDirection(new Vector3(sidewaysDifference * -1,0,0)) * usedSideFriction;
			sideSlip = Mathf.Lerp(sidewaysForce.magnitude / sidewaysSlipForce,Mathf.Abs(sidewaysDifference) * -1 / sidewaysSlipVelocity,sidewaysStiffnessFactor);
			suspensionVelocity = relativeVelocity;
			suspensionVelocity.z = suspensionVelocity.y = 0;
			Vector3 sidewaysDampingComponent = transform.TransformDirection(suspensionVelocity) * (sidewaysDamp * -1);
			// Flat ground gives 1, a 30 degree slope gives 0.5, and at 60 degrees the forward
			// force is removed.
			slopeReduce = 1.0f - Vector3.Angle(Vector3.up,hit.normal) / 60;
			Vector3 totalForce = suspension + suspensionVelComponent + forwardForce * slopeReduce + sidewaysForce + sidewaysDampingComponent;
			parent.AddForceAtPosition(totalForce / 10,hit.point,ForceMode.Acceleration);
			if(car.dead)
				parent.AddForceAtPosition(-forwardForce / 10,hit.point,ForceMode.Acceleration);
			if(hit.rigidbody)
				hit.rigidbody.AddForceAtPosition((totalForce / 60) * -1,hit.point,ForceMode.Acceleration);

			// Driven wheels hand their friction impulse to MCar. An undriven wheel ends with speed
			// equal to relativeVelocity.z, because forwardVelocity was that minus the old speed.
			if(driven)
				car.AddForceOnMotor(forwardVelocity * usedForwardFriction * Time.fixedDeltaTime);
			else
				speed = speed + forwardVelocity;

			graphic.position = transform.position + downDir * (hit.distance - wheelRadius);
		}
		else
		{
			graphic.position = transform.position + downDir * suspensionRange;
		}

		// Moves the graphic only 20% of the way from its old height each call, which smooths
		// suspension travel.
		float yPos = graphicStartHeight + (graphic.position.y - graphicStartHeight) * 0.2f;
		Vector3 gPos = graphic.position;
		gPos.y = yPos;
		graphic.position = gPos;
		// Spin in degrees per second is 360 * speed / circumference: radius 0.5 and speed 3.14
		// give about one turn per second.
		graphic.Rotate(360 * (speed / wheelCircumference) * Time.fixedDeltaTime,0,0);

		if((Mathf.Abs(sideSlip) > 2.5f || forwardSlip > 1.5f) && isGrounded())
			car.shootSmoke(hit.point,1);
	}

	public bool isGrounded()
	{
		// hit holds the latest CarUpdate raycast, so this reflects the last update rather than the
		// present moment.
		return (hit.collider != null);
	}

	public bool isNonInvisGrounded()
	{
		// Hits on objects in layer 16 are not counted.
		return ((hit.collider != null) && hit.collider.gameObject.layer != 16);
	}

	public RaycastHit getHitInfo()
	{
		return hit;
	}
}
