/*
 * Scrolls a credits view by ScrollSpeed each frame while the user isn't dragging it, and jumps it
 * back to its start once the clipped panel's vertical offset drops below kScrollPosEnd, so the
 * credits loop.
 */
using UnityEngine;

public class CreditsMenu : MonoBehaviour {

    private const float kScrollPosEnd = -6100;

    public Transform            TransformCreditsParent;
    public float                ScrollSpeed;
    public UIScrollView         ScrollView;

    private Vector3             _newScrollPos;
    private UIPanel             _panelClip;

    private void Start() {
        
    }

    private void OnEnable() {
        this.ScrollView.ResetPosition();
    }

    private void Update() {
        if (!ScrollView.isDragging) {
            ScrollView.Scroll(Time.deltaTime * ScrollSpeed);
            if (_panelClip != null) {
                if (_panelClip.clipOffset.y < kScrollPosEnd) {
                    ScrollView.ResetPosition();
                    return;
                }
            }
            
            // The panel is cached only after the first scroll, so the end-of-credits check starts
            // from the next undragged frame.
            _panelClip = ScrollView.panel;   
        }
    }
}
