using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Controls the dialog outlining the features of one purchasable version of a product
/// </summary>
public class MenuDialogExpansion : MenuDialog
{
	// Data

	/// <summary>
	/// Delegate indicating that the dialog has completed the purchase
	/// </summary>
	/// <param name="dialog">The dialog calling the event</param>
	/// <param name="packID">The purchased package</param>
	public delegate void DialogDonePurchasingDelegate(MenuDialogExpansion dialog, IAPManager.IAPPackID packID);
	/// <summary>
	/// Raised only after a successful purchase, once the content is unlocked and before the dialog
	/// refreshes its view.
	/// </summary>
	public event DialogDonePurchasingDelegate Purchased;


	// UX
	public GameUIColorButton ButtonBuyExpansion;
	public UILabel LabelBoughtExpansion;
	public Animator WaitingIndicator;
	
	
	// Data
	private IAPManager.IAPPackID _iapPackID;


	
	/// <summary>
	/// Shows the dialog.
	/// </summary>
	/// <param name='idToLoad'>
	/// Identifier to load.
	/// </param>
	/// <param name='iapPackId'>
	/// In-app purchases pack id.
	/// </param>
	public void ShowDialog(MenuStore.StoreItemID idToLoad, IAPManager.IAPPackID iapPackId)
	{
		// Store IAP reference
		_iapPackID = iapPackId;

		// Store the model ID 
		_idToLoad = idToLoad;
		
		// Show the dialog
		Register();
		// The indicator stays up until product info or a purchase result arrives; ShowContent
		// hides it.
		WaitingIndicator.gameObject.SetActive(true);
		WaitingIndicator.applyRootMotion = true;
		gameObject.SetActive(true);

		// Set the art
		if(TextureMain != null)
		{
		    // This first pick of art follows the stored unlock flag; ShowContent picks it again
		    // once the store reports the real purchase state.
		    UITextureResourceWrapper.ResourceWrapperLoad(
				TextureMain, 
				String.Format("Store/{0}-large{1}", _idToLoad, IAPController.UnlockedDLC1 ? "-postpurchase" : String.Empty));
		}
		
		// Animate moving the dialog in
		if(TweenDarkening != null)
		{
			TweenDarkening.PlayForward();
		}
		
		if(TweenScale != null)
		{
			TweenScale.PlayForward();
		}

        // Request the product information to show the content
        IAPManager.Instance.GetAllProductInformation();
	}
	
	
	/// <summary>
	/// Hides the dialog.
	/// </summary>
	public override void HideDialog()
	{
		// Deregister messages
		Unregister();
		
		// Reset IAP reference
        _iapPackID = IAPManager.IAPPackID.None;
		
		// base behavior
		base.HideDialog();
	}



    /// <summary>
    /// Starts the purchase.
    /// </summary>
    public void BuyExpansion()
    {
        // Only the Locust pack can be bought here; any other id does nothing, and the waiting
        // indicator is not shown.
        switch (_iapPackID)
        {
            case IAPManager.IAPPackID.Locust:
                WaitingIndicator.gameObject.SetActive(true);
                WaitingIndicator.applyRootMotion = true;
                DebugBehaviour.Log("Purchasing IAP pack ...");
                IAPManager.Instance.PurchaseIAPPack(IAPManager.IAPPackID.Locust);
                break;
		}
    }


    /// <summary>
    /// Sets the local unlock flag, so the content stays open without waiting for the store to be
    /// queried again.
    /// </summary>
    private void UnlockContent()
    {
        switch (_iapPackID)
        {
            case IAPManager.IAPPackID.Locust:
				IAPController.UnlockedDLC1 = true;
                break;
		}
    }



    /// <summary>
    /// Handles purchase result
    /// </summary>
    /// <param name='result'>
    /// Result.
    /// </param>
    private void OnPurchasingComplete(IAPManager.IAPResult result)
    {
        // A null result counts as a failure, and so does a failed one; either way the indicator is
        // hidden below.
        if (result != null && result.isSuccess)
        {
            DebugBehaviour.Log("Purchased SUCCESS !");

            // Let's play a special sound
            AudioController.Play(SoundHookID.Ability_Catalyst_Daqan);

            // Unlock Content
            UnlockContent();
            
            if (this.Purchased != null)
                Purchased(this, _iapPackID);

            // show content
            ShowContent(_iapPackID);
        }
        else
        {
            DebugBehaviour.LogWarning("ERROR Could not purchase !");
        }

        // Hide the waiting indicator
        WaitingIndicator.gameObject.SetActive(false);
        WaitingIndicator.applyRootMotion = false;
    }

    
	/// <summary>
	/// Handles the product info received.
	/// </summary>
	/// <param name='infos'>
	/// Infos.
	/// </param>
	private void OnProductInfoReceived(IAPManager.IAPResult result, List<IAPManager.IAPProductInfo> infos)
	{
        // Product info can come from a request made by another screen, so only the entry that
        // matches this dialog's pack updates it.
        if (result != null && result.isSuccess && infos.Count > 0)
		{
            for (int i = 0 ; i < infos.Count ; i++)
            {
                if (infos[i] != null && infos[i].id == _iapPackID)
                {
                    this.ShowContent(infos[i].id, infos[i].price);
                    break;
                }
            }
		}

        if (result == null || !result.isSuccess)
        {
            this.ShowContent(_iapPackID);
        }
	}




    /// <summary>
    /// Shows the content.
    /// </summary>
    /// <param name='packID'>
    /// Pack I.
    /// </param>
    private void ShowContent(IAPManager.IAPPackID packID, string price = null)
    {
        // Check the purchase status
        bool packPurchased = IAPManager.Instance.WasIAPPackPurchased(packID);
		WaitingIndicator.gameObject.SetActive(false);
		WaitingIndicator.applyRootMotion = false;

        // Show/hide the label notifying the user that the expansion has already been purchased
        if (LabelBoughtExpansion != null)
        {
            LabelBoughtExpansion.gameObject.SetActive(packPurchased);
        }
        
        // Show/hide the button to buy the expansion
        if (ButtonBuyExpansion != null)
        {
            // With no price, for example after a purchase, the button keeps its last text.
            if (!string.IsNullOrEmpty(price))
            {
                ButtonBuyExpansion.LblButton.text = string.Format(Localization.Get("UI_MenuStore_PurchasePrice"), price);
            }
            ButtonBuyExpansion.gameObject.SetActive(!packPurchased);
        }
        
        
        // Set the art, AFTER purchase
        if(TextureMain != null)
        {
		    UITextureResourceWrapper.ResourceWrapperLoad(
				TextureMain, 
				String.Format("Store/{0}-large{1}", _idToLoad, packPurchased ? "-postpurchase" : String.Empty));
        }
    }
    


    /// <summary>
    /// Removing the handlers first means opening the dialog twice never adds them twice, which
    /// would run each handler twice.
    /// </summary>
    private void Register()
    {
        Unregister();

        IAPManager.Instance.purchasingComplete += OnPurchasingComplete;
        IAPManager.Instance.productInfoReceived += OnProductInfoReceived;
    }
    
    private void Unregister()
    {
        IAPManager.Instance.purchasingComplete -= OnPurchasingComplete;
        IAPManager.Instance.productInfoReceived -= OnProductInfoReceived;
    }
}
