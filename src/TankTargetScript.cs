/*
 * Animates a target marker that spins while four arrows slide back and forth by 0.4 units along
 * their own up direction, one leg every 0.4 seconds. Start records each arrow's two end points,
 * Update blends between them by elapsed time, and ChangeDirection swaps them to reverse the next
 * leg.
 */
using UnityEngine;

public class TankTargetScript : MonoBehaviour {

	public Transform arrow_left;
	public Transform arrow_down;
	public Transform arrow_right;
	public Transform arrow_up;

	Transform _thisTransform;
	float _lerpStartTime;
	Vector3 arrow_left_start;
	Vector3 arrow_down_start;
	Vector3 arrow_right_start;
	Vector3 arrow_up_start;
	Vector3 arrow_left_end;
	Vector3 arrow_down_end;
	Vector3 arrow_right_end;
	Vector3 arrow_up_end;

	void Start () {
		float padding=.4f;
		_thisTransform=transform;

		arrow_left_start=arrow_left.localPosition;
		arrow_left_end=arrow_left_start+arrow_left.up*padding;

		arrow_down_start=arrow_down.localPosition;
		arrow_down_end= arrow_down_start+arrow_down.up*padding;

		arrow_right_start=arrow_right.localPosition;
		arrow_right_end=arrow_right_start+arrow_right.up*padding;

		arrow_up_start=arrow_up.localPosition;
		arrow_up_end= arrow_up_start+arrow_up.up*padding;

		_lerpStartTime= Time.time;
	}

	private void ChangeDirection(){
		Vector3 swap=arrow_left_start;
		arrow_left_start=arrow_left_end;
		arrow_left_end= swap;
		swap=arrow_down_start;
		arrow_down_start=arrow_down_end;
		arrow_down_end=swap;
		swap=arrow_right_start;
		arrow_right_start=arrow_right_end;
		arrow_right_end=swap;
		swap=arrow_up_start;
		arrow_up_start=arrow_up_end;
		arrow_up_end=swap;
	}

	// Update is called once per frame
	void Update () {
		Vector3 thisRotation= _thisTransform.localRotation.eulerAngles;
		float z=thisRotation.z;
		// Adds 60 degrees per second. When a frame takes over 1/60 s the factor clamps to 1, so at
		// 30 fps the spin is 1 degree per frame.
		z=Mathf.Lerp(z,z+1,60*Time.deltaTime);
		_thisTransform.localRotation= Quaternion.Euler(new Vector3(thisRotation.x,thisRotation.y,z));
	
		float timeSinceStarted= Time.time-_lerpStartTime;
		float percentageComplete= timeSinceStarted/0.4f;

		arrow_left.localPosition=Vector3.Lerp(arrow_left_start,arrow_left_end, percentageComplete);
		arrow_down.localPosition=Vector3.Lerp(arrow_down_start,arrow_down_end, percentageComplete);
		arrow_right.localPosition=Vector3.Lerp(arrow_right_start,arrow_right_end, percentageComplete);
		arrow_up.localPosition=Vector3.Lerp(arrow_up_start,arrow_up_end, percentageComplete);
		// Lerp clamps any overshoot past 1, so arrows rest on the end point before the direction
		// flips and the timer restarts.
		if(percentageComplete>=1){
			ChangeDirection();
			_lerpStartTime=Time.time;
		}
	}
}
