/*
 * Each physics step, moves this object to the target's position plus offset and aims it at the
 * target; with no target it stays put.
 */
using UnityEngine;

public class AttachCamera : MonoBehaviour
{
    public Vector3 offset = new Vector3(0,5,-5);
    public Transform target;

    Transform myTransform;

    void Start()
    {
        myTransform = transform;
    }

    void FixedUpdate ()
    {
	    if(target != null)
	    {
	        myTransform.position = target.position + offset;
	        myTransform.LookAt(target.position, Vector3.up);
	    }
    }
}
