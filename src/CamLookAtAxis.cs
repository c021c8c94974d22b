/*
 * Keeps this object turned toward the main camera's parent on a single axis, re-aiming on Start,
 * on OnEnable and whenever CameraController reports a camera move at the chosen fidelity.
 */
using UnityEngine;

public class CamLookAtAxis : MonoBehaviour
{

    public enum LockedRotationAxis { XAxis, YAxis };
    public LockedRotationAxis lockedAxis;
    public CameraController.CameraMoveFidelity CameraMoveEventType = CameraController.CameraMoveFidelity.LowResolution;
    
	// Use this for initialization
    void Start () {
        
        // A component disabled at Start returns here and never registers for move events.
        if (!enabled) return;

        CameraController cc = CameraController.Instance;
        cc.RegisterMoveEventForCameraFidelty(CameraMoveEventType, CameraMoved);

        CameraMoved();
	}

    void OnEnable()
    {
        CameraMoved();
    }


    void OnDestroy()
    {
        
        CameraController cc = CameraController.Instance;
        if (cc != null )cc.UnregisterMoveEvent(CameraMoved);
    }
	
    public void CameraMoved()
    {
        
        if (!enabled) return;

        CameraController cc = CameraController.Instance;
        if (cc == null) return;

        Transform mainCamPar = cc.MainCamParentTransform;
        if (mainCamPar == null) return;
        
        Vector3 point = mainCamPar.position;

        switch (lockedAxis)
        {
            // The look target takes this object's own height, so the object only turns
            // horizontally.
            case LockedRotationAxis.XAxis:
                point.y = transform.position.y;
                break;

            // The look target takes this object's own x, so the turn stays in the vertical plane.
            case LockedRotationAxis.YAxis:
                point.x = transform.position.x;
                break;
        }
        
        transform.LookAt(point);
        // After LookAt the forward axis points at the camera, so the 180° turn makes the back face
        // it.
        transform.Rotate(Vector3.up, 180f);
    }

}
