/*
 * Campaign camera that zooms by moving along local z within ZoomMinMax and lowers drag pan speed
 * as it zooms in. TargetObject tweens the camera over a target, keeping its current zoom depth.
 * When the tween ends, the target becomes tracked. From then on, each move casts a forward ray,
 * and the event fires when the ray hits a different object.
 */
using UnityEngine;
using System.Collections;

public class CameraCampaign : MonoBehaviour {

    /// <summary>
    /// Pan speed runs from kPanSpeedMin at ZoomMinMax.y up to kPanSpeedMin + kPanSpeedDiff at
    /// ZoomMinMax.x.
    /// </summary>
    private const float kPanSpeedMin = 1f;
    private const float kPanSpeedDiff = 2f;
    //-----------------------------------
    // Inspector vars
    public Vector2 ZoomMinMax;
    public UIDraggableCamera camDrag;
    public TweenPosition tweenPos;

    //-----------------------------------
    // Members

    //shoot a raycast forward from the camera, and fire an event when it no longer hits the target
    private GameObject _targetObj = null;
    private RaycastHit hitInfo;
    /// <summary>
    /// Starts as an empty delegate so Update can invoke it with no subscribers.
    /// </summary>
    public System.Action<GameObject>    CameraMovedFromTarget = delegate(GameObject a) { return; };

	// Update is called once per frame
	void Update () {
        // Raycasts only after the transform moved; moves made while no target is tracked leave the
        // flag set, so they are checked once tracking resumes.
        if (transform.hasChanged == true && _targetObj != null)
        {
            if (Physics.Raycast(transform.position, transform.forward, out hitInfo))
            {
                // A ray that hits nothing raises no event.
                if (hitInfo.collider.gameObject != _targetObj)
                {
                    CameraMovedFromTarget(_targetObj);
                }
            }
            
            transform.hasChanged = false; //reset so we can get informed the next time it changes
        }
	}

    void OnDestroy()
    {
        CameraMovedFromTarget = null;
    }

    //-----------------------------------
    // Zoom
    void ZoomIn(float amt)
    {
        Vector3 locPos = transform.localPosition;
        locPos.z += amt;
        
        // Clamped so z never passes ZoomMinMax.y.
        if (locPos.z > ZoomMinMax.y)
        {
            locPos.z = ZoomMinMax.y;
        }

        transform.localPosition = locPos;
        UpdatePanSpeedForZoom();
    }

    void ZoomOut(float amt)
    {
        Vector3 locPos = transform.localPosition;
        locPos.z -= amt;

        if (locPos.z < ZoomMinMax.x)
        {
            locPos.z = ZoomMinMax.x;
        }

        transform.localPosition = locPos;
        UpdatePanSpeedForZoom();
    }

    void UpdatePanSpeedForZoom()
    {
        
        // Example: ZoomMinMax (-20, -5) and z = -12.5 give alpha 0.5 and a pan speed of 1 + 0.5 ×
        // 2 = 2.
        float curAlpha = (transform.localPosition.z - ZoomMinMax.x) / (ZoomMinMax.y - ZoomMinMax.x);
        SetPanSpeed(kPanSpeedMin + (1f-curAlpha)*kPanSpeedDiff);
    }

    void SetPanSpeed(float newSpeed)
    {
        camDrag.scale.x = newSpeed;
        camDrag.scale.y = newSpeed;
    }


    //-----------------------------------
    // Terrain Tween

    public void TargetObject(GameObject newObj)
    {
        if (newObj != null)
        {
            StartCoroutine(CoroutineTargetObject(newObj)); 
        }
    }


    IEnumerator CoroutineTargetObject(GameObject newObj)
    {
        //turn off target tracking while tweening
        _targetObj = null;

        // Converted into parent space because the tween drives local position.
        Vector3 endPos = transform.parent.InverseTransformPoint(newObj.transform.position);
        FENVIBEXTools.StartTween(tweenPos, tweenPos.transform.localPosition, new Vector3(endPos.x, endPos.y, tweenPos.transform.localPosition.z));

        // Polls each frame until tweenPos is no longer enabled, leaving tracking off meanwhile.
        while (tweenPos.enabled)
        {
            yield return null;
        }

        //enable it
        _targetObj = newObj;
        
        


    }
    
    
    
}
