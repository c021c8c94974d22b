/*
 * Pans this object by one-finger drags, then lets it coast to a stop after release. Moved frames
 * store the scaled touch delta as velocity, and the object moves against that velocity.
 */
using UnityEngine;

public class CameraWorldController : MonoBehaviour {

	private Vector3 _velocityVector;

	void Update() {

		bool hasTouch = false;
		float deltaX = 0.0f;
		float deltaY = 0.0f;

		hasTouch = (Input.touchCount == 1);
		if (hasTouch)
		{
			Touch fingerTouch = Input.GetTouch(0);

			if (fingerTouch.phase == TouchPhase.Moved)
			{
				deltaX = fingerTouch.deltaPosition.x;
				deltaY = fingerTouch.deltaPosition.y;
			}

			// Scale the touch delta into a velocity
			float vecX = deltaX * 0.05f;
			float vecY = deltaY * 0.05f;

			if (vecX != 0 || vecY != 0)
			{
				_velocityVector.x = vecX;
				_velocityVector.y = vecY;
			}
		}
		else
		{
			//reduce the velocity where it left off
			Vector3 slowDownVector = -_velocityVector * 5.0f * Time.deltaTime;
			_velocityVector += slowDownVector;
		}

		if (_velocityVector.sqrMagnitude < 0.05f)
		{
			_velocityVector = Vector3.zero;
		}

		transform.Translate(-_velocityVector * Time.deltaTime);
	}
}
