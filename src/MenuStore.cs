using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controls the basic IAP pack dialogs
/// </summary>
public class MenuStore : MonoBehaviour
{
    public delegate void PurchaseCompleteDelegate(IAPManager.IAPPackID packID);

    public enum StoreItemID
    {
        Invalid = 0,
        HTMF,
        SWDice,
        ElderSignOmens,
        BattleLore,
        Descent,
        RuneAge,
        RuneWars,
        Locust
    }
	
	public UILabel LblSoftware;
	public UILabel LblTabletop;
	public UILabel LblExpansions;
	
	public UIGrid LayoutStoreItems;
	public MenuStoreItem[] StoreItemSlots;
	
	public MenuDialog DialogOtherProducts;
	public MenuDialogExpansion DialogExpansion;
    public WaitingDialogController RestoreDialog;
	
    public Animator WaitingIndicator;
	
	private StoreItemID _curAd;
	private IAPManager.IAPProductInfo _curProd;

    public PurchaseCompleteDelegate PurchaseComplete;


    private void Start()
    {
        // Register IAP methods
        IAPManager.Instance.productInfoReceived += OnProductInfoReceived;
        IAPManager.Instance.transactionsRestored += OnTransactionRestore;

        for (int i = 0 ; i < StoreItemSlots.Length ; i++)
        {
            StoreItemSlots[i].Clicked -= OnStoreItemClicked;
            StoreItemSlots[i].Clicked += OnStoreItemClicked;
        }

        this.OnExpansionClicked();
    }


    private void OnDestroy()
    {
        IAPManager.Instance.productInfoReceived -= OnProductInfoReceived;
        IAPManager.Instance.transactionsRestored -= OnTransactionRestore;

        for (int i = 0 ; i < StoreItemSlots.Length ; i++)
        {
            StoreItemSlots[i].Clicked -= OnStoreItemClicked;
        }
    }


	private void OnEnable()
	{
		LayoutStoreItems.gameObject.SetActive(false);
		DialogOtherProducts.gameObject.SetActive(false);
		DialogExpansion.gameObject.SetActive(false);

        this.OnExpansionClicked();
	}

    private void OnDisable()
    {
        for (int i = 0; i < StoreItemSlots.Length; i++)
        {
            StoreItemSlots[i].Unload();
        }
    }
	

	public void OnOtherSotwareClicked()
	{
        AudioController.Play(SoundHookID.UI_Button);

		// Setup Software IAP Pack items
        int iCurSlot = 0;
		
		if (StoreItemSlots.Length > 2)
		{
			StoreItemSlots[iCurSlot++].LoadStoreItem(StoreItemID.HTMF);
			StoreItemSlots[iCurSlot++].LoadStoreItem(StoreItemID.SWDice);
			StoreItemSlots[iCurSlot++].LoadStoreItem(StoreItemID.ElderSignOmens);
		}
		
		for (int i = iCurSlot ; i < StoreItemSlots.Length ; i++)
		{
			StoreItemSlots[i].LoadStoreItem(StoreItemID.Invalid);
		}
		
		LayoutStoreItems.gameObject.SetActive(true);
		LayoutStoreItems.Reposition();
	}
	
	
	public void OnTabletopClicked()
	{
        AudioController.Play(SoundHookID.UI_Button);

        // Setup Tabletop IAP items
        int iCurSlot = 0;
		
		if (StoreItemSlots.Length > 3)
		{
			StoreItemSlots[iCurSlot++].LoadStoreItem(StoreItemID.BattleLore);
			StoreItemSlots[iCurSlot++].LoadStoreItem(StoreItemID.Descent);
			StoreItemSlots[iCurSlot++].LoadStoreItem(StoreItemID.RuneAge);
			StoreItemSlots[iCurSlot++].LoadStoreItem(StoreItemID.RuneWars);
		}
		
		for (int i = iCurSlot ; i < StoreItemSlots.Length ; i++)
		{
			StoreItemSlots[i].LoadStoreItem(StoreItemID.Invalid);
		}
		
		LayoutStoreItems.gameObject.SetActive(true);
		LayoutStoreItems.Reposition();
	}


	public void OnExpansionClicked()
	{
        AudioController.Play(SoundHookID.UI_Button);

        // Setup Expansions IAP items
		ShowWaitingIndicator();
		IAPManager.Instance.GetAllProductInformation();
	}

    private void ShowWaitingIndicator()
    {
        WaitingIndicator.gameObject.SetActive(true);
		WaitingIndicator.applyRootMotion = true;
    }

    private void HideWaitingIndicator()
    {
        WaitingIndicator.gameObject.SetActive(false);
		WaitingIndicator.applyRootMotion = false;
    }

	
    public void OnStoreItemClicked(MenuStoreItem item)
	{
        AudioController.Play(SoundHookID.UI_PaperSlide);

		_curAd = item.Model;
		_curProd = item.ProductInfo;
		
		if (item.Model == StoreItemID.Locust)
		{
			RegisterDialog(DialogExpansion);
			DialogExpansion.ShowDialog(_curAd, _curProd.id);
		}
		else 
		{
			RegisterDialog(DialogOtherProducts);
			DialogOtherProducts.ShowDialog(_curAd);
		}
	}

    private static void OnMoreInfoClicked(StoreItemID item)
    {
        switch (item)
        {
            case StoreItemID.HTMF:
                OpenURLHTMF();
                break;
            case StoreItemID.ElderSignOmens:
                OpenURLElderSignOmens();
                break;
            case StoreItemID.SWDice:
                OpenURLSWDice();
                break;
            case StoreItemID.BattleLore:
                OpenURLBattleLore();
                break;
            case StoreItemID.Descent:
                OpenURLDescent();
                break;
            case StoreItemID.RuneAge:
                OpenURLRuneAge();
                break;
            case StoreItemID.RuneWars:
                OpenURLRuneWars();
                break;
        }
    }

	private void RegisterDialog(MenuDialog dialog)
	{
		UnregisterDialog(dialog);
		dialog.Closing += UnregisterDialog;
        dialog.MoreInfoClicked += OnMoreInfoClicked;
	}
	
	private void UnregisterDialog(MenuDialog dialog)
	{
        if (dialog != null)
        {
            dialog.Closing -= UnregisterDialog;
            dialog.MoreInfoClicked -= OnMoreInfoClicked;
        }
	}
	
	
	
	public void RestorePurchases()
	{
		ShowWaitingIndicator();
        IAPManager.Instance.RestoreAllIAPPurchases();
    }
	

	private static void OpenURLHTMF()
	{
		string url = string.Empty;
		#if UNITY_ANDROID
		url = "market://details?id=com.publisher.htmf";
		#elif UNITY_IOS
		url = "https://itunes.apple.com/us/app/warhammer-40000-armybuilder/id516526750?mt=8";
		#endif
		Application.OpenURL(url);
	}
	
	private static void OpenURLElderSignOmens()
	{
		string url = string.Empty;
		#if UNITY_ANDROID
		url = "market://details?id=com.publisher.ESAndroid";
		#elif UNITY_IOS
		url = "https://itunes.apple.com/us/app/elder-sign/id489147258?mt=8";
		#endif
		Application.OpenURL(url);
	}
	
	private static void OpenURLSWDice()
	{
		string url = string.Empty;
		#if UNITY_ANDROID
		url = "market://details?id=com.publisher.swdice";
		#elif UNITY_IOS
		url = "https://itunes.apple.com/us/app/star-wars-dice/id835242514?ls=1&mt=8";
		#endif
		Application.OpenURL(url);
	}
	
	private static void OpenURLBattleLore()
	{
		Application.OpenURL("http://www.publisher.example/edge_minisite.asp?eidm=247&enmi=BattleLore%20Second%20Edition");
	}
	
	private static void OpenURLDescent()
	{
		Application.OpenURL("http://www.publisher.example/edge_minisite.asp?eidm=176&enmi=Descent:%20Journeys%20in%20the%20Dark%20Second%20Edition");
	}
	
	private static void OpenURLRuneAge()
	{
		Application.OpenURL("http://www.publisher.example/edge_minisite.asp?eidm=155&enmi=Rune%20Age");
	}
	
	private static void OpenURLRuneWars()
	{
		Application.OpenURL("http://www.publisher.example/edge_minisite.asp?eidm=96&enmi=Runewars");
	}
	
	#region IAPInterface

    /// <summary>
    /// Handles the product info received.
    /// </summary>
    /// <param name='infos'>
    /// Infos.
    /// </param>
	public void OnProductInfoReceived(IAPManager.IAPResult result, List<IAPManager.IAPProductInfo> infos)
	{
		HideWaitingIndicator();
		
        if (result.isSuccess)
		{
            if (StoreItemSlots.Length > infos.Count)
            {
                for (int i = 0 ; i < infos.Count ; i++)
                {
                    StoreItemSlots[i].LoadStoreItem(StoreItemID.Locust);
                    StoreItemSlots[i].ProductInfo = infos[i];
                    DebugBehaviour.Log("Expansions Names: " + infos[i].name + infos[i].price);
                }
                
                for (int i = infos.Count ; i < StoreItemSlots.Length ; i++)
                {
                    StoreItemSlots[i].LoadStoreItem(StoreItemID.Invalid);
                }
                
                LayoutStoreItems.gameObject.SetActive(true);
                LayoutStoreItems.Reposition();
			}
		}
	}


    /// <summary>
    /// Raises the restore event.
    /// </summary>
    public void OnTransactionRestore(IAPManager.IAPResult result)
    {
        this.HideWaitingIndicator();

        if (result.isSuccess)
        {
            // Everything was successfull, show the Thank you Window!
            DebugBehaviour.Log("Restore SUCCESS!");
            RestoreDialog.Show("Restore Purchases", "Purchases successfully restored!");

            // Handle unlocking content on restore
			if (IAPManager.Instance.WasIAPPackPurchased(IAPManager.IAPPackID.Locust))
			{
                DebugBehaviour.Log("IAP Unlocked!");
				IAPController.UnlockedDLC1 = true;
			}
			else
			{
				IAPController.UnlockedDLC1 = false;
			}
        }
        else
        {
            // Failed to restore
            RestoreDialog.Show("Restore Purchases", "Failed to restore purchases, please try again later!");
            DebugBehaviour.Log("Restore FAILED!");
        }
    }

	private void OnPurchaseComplete(MenuDialogExpansion dialog, IAPManager.IAPPackID packID)
	{
        if (this.PurchaseComplete != null)
            this.PurchaseComplete(packID);
	}
	#endregion
}
