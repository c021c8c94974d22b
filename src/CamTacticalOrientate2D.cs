/*
 * Sets the local rotation once on Start to one of two inspector-set Euler angles, choosing
 * AltLocalRotation when the camera controller reports the alternate camera is active.
 */
using UnityEngine;
using System.Timers;

public class CamTacticalOrientate2D : MonoBehaviour
{
    
    //--------------------------------------------------------------------------------------------------
    // members
    public Vector3 NormLocalRotation;
    public Vector3 AltLocalRotation;

    
    // Use this for initialization
    void Start () 
    {
        CameraController camCon = CameraController.Instance;
        // With no controller the authored rotation is kept; EnterTactical reads Instance without
        // its own check.
        if (camCon == null) return;

        EnterTactical();
	}


    void OnDestroy()
    {
        CameraController camCon = CameraController.Instance;
        if (camCon == null) return;

    }
    
    void EnterTactical()
    {
        if (CameraController.Instance.IsAltCam == true) transform.localEulerAngles = AltLocalRotation;
        else transform.localEulerAngles = NormLocalRotation;
    }
    

}
