/*
 * A store item dialog. ShowDialog records the item ID, loads its large texture and tweens the
 * dialog in, while HideDialog clears the ID and reverses the tweens. OnDialogDoneShrinking
 * deactivates the dialog and raises Closing once the scale has shrunk near zero. OnMoreInfoClicked
 * passes the stored ID to listeners.
 */
using UnityEngine;

public class MenuDialog : MonoBehaviour {

    public delegate void DialogDoneShinkingDelegate(MenuDialog dialog);
    public delegate void MoreInfoClickedDelegate(MenuStore.StoreItemID id);

    public TweenAlpha TweenDarkening;
    public TweenScale TweenScale;
    public UITexture TextureMain;
    

    public event DialogDoneShinkingDelegate Closing;
    public event MoreInfoClickedDelegate MoreInfoClicked;
    
    protected MenuStore.StoreItemID _idToLoad;

    void OnDestroy(){
        if(TextureMain != null) UITextureResourceWrapper.ResourceWrapperUnload(TextureMain);
    }

    public void ShowDialog(MenuStore.StoreItemID idToLoad){
        _idToLoad = idToLoad;
        gameObject.SetActive(true);
        
        if(TextureMain != null) UITextureResourceWrapper.ResourceWrapperLoad(TextureMain, string.Format("Store/{0}-large", idToLoad));
        if(TweenDarkening != null) TweenDarkening.PlayForward();
        if(TweenScale != null) TweenScale.PlayForward();
    }

    public virtual void HideDialog(){
        _idToLoad = MenuStore.StoreItemID.Invalid;
        AudioController.Play(SoundHookID.UI_PaperSlideOut);
        TweenDarkening.PlayReverse();
        TweenScale.PlayReverse();
    }

    public void OnDialogDoneShrinking(){
        if(TweenScale != null) {
            // Only a scale below 0.02 counts as closed, so a call while the dialog is near full
            // size does nothing.
            if(TweenScale.gameObject.transform.localScale.x < 0.02f){
                gameObject.SetActive(false);
                if(Closing != null) Closing(this);
                // Both events are cleared after firing, so each opener must subscribe again, and
                // Closing fires at most once per shrink.
                Closing = null;
                MoreInfoClicked = null;
            }
        }
    }
    
    
    public void OnMoreInfoClicked(){
        if( MoreInfoClicked != null){
            MoreInfoClicked(_idToLoad);
        }
    }
    

}
