/*
 * Each physics step, moves the attached CharacterController across the ground from the Horizontal
 * and Vertical input axes scaled by speed.
 */
using UnityEngine;

public class MovementScript : MonoBehaviour
{
    public float speed = 10;

    CharacterController cc;
    
    void Awake () 
    {
	    cc = GetComponent<CharacterController>();
	}

    void FixedUpdate()
    {
        Vector3 movement = Vector3.zero;
        movement.x = Input.GetAxis("Horizontal") * speed;
        movement.z = Input.GetAxis("Vertical") * speed;
        
        // SimpleMove takes units per second and applies gravity itself.
        cc.SimpleMove(movement);
    }
}
