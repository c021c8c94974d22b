using UnityEngine;
using System;

/// <summary>
/// One store button. Its image is loaded by id and released through Unload.
/// </summary>
public class MenuStoreItem : MonoBehaviour
{
    public UITexture TexSmallButton;

    private MenuStore.StoreItemID _model;
    private IAPManager.IAPProductInfo _productInfo;

    // For signaling to the parent that the user has clicked to make a selection.
    public Action<MenuStoreItem> Clicked = delegate {};

    // ========================================================================
    // Getter and setter methods
    // ========================================================================

    public MenuStore.StoreItemID Model { get { return _model; } }
    public IAPManager.IAPProductInfo ProductInfo { get { return _productInfo; } set { _productInfo = value; } }

    void OnDestroy ()
    {
        // To prevent garbage collection from being an issue with sending messages
        Clicked = null;
    }

    // ========================================================================
    // Loading and unloading rountines
    // ========================================================================

    public void LoadStoreItem (MenuStore.StoreItemID id)
    {
        // For Invalid, the object is hidden and _model keeps its previous value.
        if (id == MenuStore.StoreItemID.Invalid)
        {
            gameObject.SetActive (false);
            return;
        }
        else
        {
            gameObject.SetActive (true);
        }
        _model = id;

        // The resource path comes from the enum name, so renaming a StoreItemID member changes the
        // texture path it loads.
        UITextureResourceWrapper.ResourceWrapperLoad (TexSmallButton, string.Format ("Store/{0}-small", id));
    }

    public void Unload ()
    {
        if (TexSmallButton != null)
            UITextureResourceWrapper.ResourceWrapperUnload (TexSmallButton);
    }

    void OnClick ()
    {
        // Clicked is null after OnDestroy, so a click arriving after destruction would throw here.
        Clicked(this);
    }
}
