/*
 * Hides or shows its GameObject by comparing its squared distance from the main camera's parent
 * transform against cullDistance, checking at Start and again each time the camera finishes
 * moving.
 */
using UnityEngine;

public class CamDistanceCull : MonoBehaviour {

    public float cullDistance = 0;
    float cullDistanceSqr;
    Transform distCameraTransform;
    Vector3 curDist;

    // Use this for initialization
    void Start() {
        // Squared once so each check avoids a square root; with the default 0 any nonzero distance
        // hides the object.
        cullDistanceSqr = cullDistance * cullDistance;
        distCameraTransform = CameraController.Instance.MainCamParentTransform;

        // Removing first keeps a single handler subscribed.
        CameraController.Instance.MovingDone -= CameraDoneMoving;
        CameraController.Instance.MovingDone += CameraDoneMoving;

        // column gets enabled after battle ends - need to redo this
        CameraDoneMoving();
    }

    public void CameraDoneMoving() {
        curDist = transform.position - distCameraTransform.position;
        if (curDist.sqrMagnitude > cullDistanceSqr) {
            gameObject.SetActive(false);
        }
        else {
            gameObject.SetActive(true);
        }
    }

    void OnDestroy() {
        if (CameraController.Instance != null) CameraController.Instance.MovingDone -= CameraDoneMoving;
    }
}
