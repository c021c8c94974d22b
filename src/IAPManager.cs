using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Singleton base for store purchases. Subclasses must end each request with CompletePurchase,
/// CompleteRestore or CompleteProductInfoRetrieval, or isProcessing stays set.
/// </summary>
public abstract class IAPManager : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Seconds a new request waits for an earlier one before reporting a timeout.
	/// </summary>
	private const float kCoroutineTimeout = 10;
	
	protected const float kRestoreTimeout = 60;
	protected const float kRetreiveTimeout = 30;
	
	/// <summary>
	/// PlayerPrefs key of the stored Locust receipt hash; renaming it makes earlier purchases read
	/// as not bought.
	/// </summary>
	private const string kLocustKey = "LocustExpansionPurchaseKey";

	/// <summary>
	/// Part of the hashed text, so changing it changes every hash and stored receipts stop
	/// matching.
	/// </summary>
	private const string kReceiptDelimiter = "(|)";

	#endregion

	#region IAPResult class
	
	public class IAPResult {
		public bool isSuccess = false;
		public string errorResult = "";
		
		// Constructor sets this result as successful or unsuccessful using the input string to populate the errorResult (which could be success string instead of error)
		public IAPResult(bool newSuccess, string newError)
		{
			this.isSuccess = newSuccess;
			this.errorResult = newError;
		}
	}
	#endregion

	#region IAPProductInfo class
	
	public class IAPProductInfo : IComparable<IAPProductInfo>
	{
		public IAPManager.IAPPackID id;
		public string name;
		public string price;

		public IAPProductInfo(IAPManager.IAPPackID newID, string newName, string newPrice)
		{
			id = newID;
			name = newName;
			price = newPrice;
		}

		public int CompareTo(IAPProductInfo other)
		{
			// Sorts by pack id value, not by name or price.
			return id.CompareTo(other.id);
		}
	}
	#endregion

	#region IAPDelegate delegate
	
	public delegate void IAPDelegate (IAPManager.IAPResult result);
	
	#endregion

	#region IAPPackID enum
	
	public enum IAPPackID 
	{
		None = 0,
		Locust = 1,
	}

	#endregion

	/// <summary>
	/// Replaces "&amp;#x" entities with their character, e.g. "A&amp;#x42;C" becomes "ABC".
	/// </summary>
	public static string DecodeHtmlUnicodeChars(string aText) {
	    string[] sArray = aText.Split(new string[] {"&#x"}, StringSplitOptions.None);

	    // Piece 0 is the text before the first entity, so it is left alone.
	    for (int i = 1; i < sArray.Length; i++) {
	        int p = sArray[i].IndexOf(';');
    	        string hex = sArray[i].Substring(0, p);
	        try {
	            int unicode = Convert.ToInt32(hex, 16);
	            sArray[i] = ((char)(unicode)) + sArray[i].Substring(p + 1);
	        }
	        catch {}

       }

       return string.Join(string.Empty, sArray );


   }

	#region Private Variables

	protected bool isInitialized = false;
	/// <summary>
	/// Allows one store request at a time; only the Complete methods clear it.
	/// </summary>
	private bool isProcessing = false;

	// Holds whatever result we're currently attempting to process
	protected IAPManager.IAPResult _currentProcessingResult;
	private bool _hasCachedContent = false;

	// Determines whether or not we're in a test build
	// Test builds don't (will currently not) process IAP transactions
	private bool _isTestEnvironment = false;

	protected List<IAPManager.IAPPackID> _purchasedPacks = new List<IAPPackID>();
	protected List<IAPManager.IAPProductInfo> _infoProducts = new List<IAPProductInfo>();

	#endregion

	/// <summary>
	/// Starting with an empty delegate lets these be raised without a null check.
	/// </summary>
	public event IAPDelegate purchasingComplete = delegate {};
	public event IAPDelegate transactionsRestored = delegate {}; 
	
	/// <summary>
	/// A public field rather than an event, so assigning with = replaces every listener.
	/// </summary>
	public System.Action<IAPResult, List<IAPProductInfo>> productInfoReceived = delegate {};


	#region Virtual Methods - Platform Specific

	// Called when this object is created and initialized
	protected abstract void PlatformSpecificStartup();

	// Called when this object should cleanup and prepare to unloaded
	protected abstract void PlatformSpecificShutdown();

	// Called whenever an IAP should be purchased
	// Should call CompletePurchase() when the transaction is complete
	protected abstract IEnumerator CoroutinePlatformSpecificPurchase(IAPManager.IAPPackID toPurchaseID);

	// Called whenever all IAPs should be restored (after a reinstall, etc)
	// Should call CompleteRestore() when the transaction is complete
	protected abstract IEnumerator CoroutinePlatformSpecificRestore();

	// Called whenever product information should be retrieved
	// Should call CompleteProductInfoRetrieval() when the transaction is complete
	protected abstract IEnumerator CoroutinePlatformSpecificProductInfoRetrieval(List<IAPManager.IAPPackID> packsToRetrieve);
	
	#endregion
	
	#region Static Init

	private static IAPManager myInstance;
	public static IAPManager Instance { get { return myInstance; } }

	protected IAPManager() {}


	// Init method called when this object is Awake
	void Awake()
	{
		// Destroys only this component, not its GameObject.
		if ( myInstance != null && myInstance != this )
		{
			// This instance is a duplicate - lobotomize!
			Destroy(this);
			return;
		}
		
		// This is the singleton instance
		DontDestroyOnLoad( gameObject );
		DebugBehaviour.Log("Invoking Awake. ");
		
		// Set before platform startup so platform code can reach Instance.
		myInstance = this;
		
		// Init the Async object for the specific platform
		PlatformSpecificStartup();
		
		// Load the stored receipts and add the purchased packs to the _purchasedPacks list
		LoadPurchasedReceipts();
		
		// Must follow LoadPurchasedReceipts, or the purchased list is still empty and the flag
		// reads false.
		IAPController.UnlockedDLC1 = WasIAPPackPurchased(IAPPackID.Locust);
		
		
		GameUnlocks.InitializeIfNeeded();
		
		const string kTag = "IAPManager";
		
		// Check for more than 1 manager and destroy it
		GameObject[] gos = GameObject.FindGameObjectsWithTag(kTag);
		// Every object with the tag beyond the first one returned is destroyed, GameObject
		// included.
		if ( gos.Length > 1 )
		{
			// Destroy the extras
			for( int i = 1; i < gos.Length; ++i )
			{
				Destroy( gos[i].gameObject );
			}
		}
		else
		{
			// If I am the first one -- mark me DoNotDestroyOnLoad
			DontDestroyOnLoad( gameObject );
		}
		
		GameUnlocks.InitializeIfNeeded();
	}
	
	void OnDestroy()
	{
		// Only the registered instance runs platform shutdown.
		if( (myInstance != null) && myInstance.isInitialized && (myInstance == this)) 
		{
			myInstance.PlatformSpecificShutdown();
		}
	}

	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// The next GetAllProductInformation call fetches again instead of returning the cached list.
	/// </summary>
	public void ResetCache()
	{
		_hasCachedContent = false;
	}

	// Returns a list of IAPPackIDs associated with all of the IAP packs in the game
	public static List<IAPManager.IAPPackID> GetAllPackIDs()
	{
		// Receipt loading and full product retrieval go through this list, so a new pack must be
		// added here.
		var toReturn = new List<IAPPackID>();
		
		toReturn.Add(IAPPackID.Locust);

		return toReturn;
	}

	// Call when we need to restore all of the IAP transactions - usually on the restore button
	public void RestoreAllIAPPurchases()
	{
		StartCoroutine( CoroutineRestoreAllPurchases());
	}

	// DEBUG ONLY METHOD
	// Use this to clear all purchases - this is a debug only method used to restore data to testable states
	public void ClearPurchases()
	{
		// Iterates a copy because SetExpansionNotPurchased removes from _purchasedPacks, and
		// changing a list during foreach over it throws.
		List<IAPManager.IAPPackID> listIteration = new List<IAPPackID>();
		listIteration.AddRange( _purchasedPacks );
		
		foreach( var container in listIteration )
		{
			// Remove each pack from the '_purchasedPacks' list and remove the 'receipt' from local storage
			SetExpansionNotPurchased( container );
		}
		
		// Clear the list here for completeness
		_purchasedPacks.Clear();
		listIteration.Clear();
	}


	// Call to purchase an IAP transaction for a pack
	public void PurchaseIAPPack(IAPManager.IAPPackID toPurchase)
	{
		StartCoroutine(CoroutinePurchaseIAPPack(toPurchase));
	}

	// Use to retrieve Product information for a single product
	// Iterates over the IAPPackID, retrieving all of the product information associated with it
	public void GetProductInformation(IAPManager.IAPPackID toObtainInfo)
	{
		// First, add the product to our retrieval list
		var productsToRetrieve = new List<IAPPackID>();
		productsToRetrieve.Add(toObtainInfo);
		
		StartCoroutine(CoroutineRetrieveProductInfo(productsToRetrieve));
	}

	// Call to retireve all Product information in a single transaction
	// Useful on app startup to compile localizable data
	public void GetAllProductInformation()
	{
		// A cached answer arrives at once, with success true and "CACHED" as the result text.
		if(_hasCachedContent)
		{
			// Just send the cached content
			productInfoReceived( new IAPResult(true, "CACHED"), _infoProducts );
		}
		else
		{
			// Retrieve all ProductsInfos
			List<IAPPackID> productsToRetrieve = GetAllPackIDs();
			StartCoroutine(CoroutineRetrieveProductInfo(productsToRetrieve));
		}
	}

	// Determines if the IAP pack (by IAPPackID) has been purchased or not
	public bool WasIAPPackPurchased(IAPPackID toVerifyWasPurchased)
	{
		DebugBehaviour.Log("Pack to verify : " + toVerifyWasPurchased);
		foreach(var pack in _purchasedPacks)
		{
			if(pack == toVerifyWasPurchased )
			{
				Debug.Log("Verified : TRUE");
				return true;
			}
		}
		
		DebugBehaviour.Log("Verified : FALSE");
		return false;
	}
	
	/// <summary>
	/// Returns the same price for every pack; packID is not read.
	/// </summary>
	public static string GetPriceForPack(IAPPackID packID)
	{
		string price = "$2.99";

		return price;
	}

#endregion

#region Private Methods / Coroutines

	protected IEnumerator CoroutinePurchaseIAPPack(IAPManager.IAPPackID toPurchase)
	{
		// Polls every 0.1 s for up to kCoroutineTimeout seconds. If still busy, it reports failure
		// and leaves the earlier request running.
		if(isProcessing == true)
		{
			float timeWaitingStart = Time.time;
			while(isProcessing == true && Time.time - timeWaitingStart < kCoroutineTimeout)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			// If we're still processing a result, send that we've timed out
			if(isProcessing == true)
			{
				this.purchasingComplete(new IAPResult(false, Localization.Get("UI_MenuStore_Status_PurchaseTimeout")));
				yield break;
			}
		}		
		
		// The platform coroutine must call CompletePurchase, or later requests wait out the
		// timeout.
		isProcessing = true;
		_currentProcessingResult = new IAPResult(true, "");
		
			// If we're in a test environment, transaction should be automatically successful (Debug purchase, currently not on and anyone may unlock)
			if(_isTestEnvironment)
			{
				_currentProcessingResult.isSuccess = true;
				SetExpansionPurchased(toPurchase);
				CompletePurchase(toPurchase);
			}
			else
			{
				StartCoroutine(CoroutinePlatformSpecificPurchase(toPurchase));
			}

	}
	
	// Called to complete the PlatformSpecific purchasing processes
	protected void CompletePurchase(IAPManager.IAPPackID toPurchase)
	{
		isProcessing = false;
		// Success comes from the local purchased list, so the pack must be marked purchased before
		// this call.
		_currentProcessingResult.isSuccess = WasIAPPackPurchased(toPurchase);
		purchasingComplete(_currentProcessingResult);
	}

	protected IEnumerator CoroutineRetrieveProductInfo(List<IAPManager.IAPPackID> packsToRetrieve)
	{
		if(isProcessing == true)
		{
			float timeWaitingStart = Time.time;
			while(isProcessing == true && Time.time - timeWaitingStart < kCoroutineTimeout)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			// If we're still processing a result, send that we've timed out
			if(isProcessing == true)
			{
				this.purchasingComplete(new IAPResult(false, Localization.Get("UI_MenuStore_Status_PurchaseTimeout")));
				yield break;
			}
		}		
		
		isProcessing = true;
		_currentProcessingResult = new IAPResult(true, "");
		// A new list rather than Clear, so a list handed earlier to listeners is not changed.
		_infoProducts = new List<IAPProductInfo>();
		
		// If we're in a test environment, don't call the platform specifc method. Return pre-generated resultsTransaction should be automatically successful (Debug purchase, currently not on and anyone may unlock)
		if(_isTestEnvironment)
		{
			ComposeAllProductInformationLocally(packsToRetrieve);
		}
		else
		{
			// Call the platform specific method first to initalize the async solution
			StartCoroutine(CoroutinePlatformSpecificProductInfoRetrieval(packsToRetrieve));
		}
	}

	// Constructs a quick list of productInfos from client-side cache, optimized for rapid testing and valid for demo purposes
	protected void ComposeAllProductInformationLocally(List<IAPManager.IAPPackID> packsToRetrieve)
	{
		string name = "";
		string price = "";
		
		foreach(var pack in packsToRetrieve)
		{
			switch(pack)
			{
			// Only Locust produces an entry; other ids are skipped.
			case(IAPPackID.Locust):
			{
				name = Localization.Get("UI_MenuStore_Locust_Name");
				price = GetPriceForPack(IAPPackID.Locust);
				_infoProducts.Add(new IAPProductInfo(IAPPackID.Locust, name, price));
				break;
			}
			default:
				break;
			}
		}
		
		// Call our delegate to announce that we've retrieved the Product information
		CompleteProductInfoRetrieval();
	}
	
	// Called to complete the PlatformSpecific product information processes
	protected void CompleteProductInfoRetrieval()
	{
		isProcessing = false;
		// Also set after a single-pack retrieval from GetProductInformation.
		_hasCachedContent = true;
		productInfoReceived(_currentProcessingResult, _infoProducts);
	}
	
	protected IEnumerator CoroutineRestoreAllPurchases()
	{
		if(isProcessing == true)
		{
			float timeWaitingStart = Time.time;
			while(isProcessing == true && Time.time - timeWaitingStart < kCoroutineTimeout)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			// If we're still processing a result, send that we've timed out
			if(isProcessing == true)
			{
				this.transactionsRestored(new IAPResult(false, Localization.Get("UI_MenuStore_Status_PurchaseTimeout")));
				yield break;
			}
		}
		
		isProcessing = true;
		_currentProcessingResult = new IAPResult(true, "");
		
		// If we're in a test environment, transaction should be automatically successful (Debug purchase, currently not on and anyone may unlock)
		if(_isTestEnvironment)
		{
			transactionsRestored(new IAPResult(false, Localization.Get("UI_MenuStore_Status_PurchaseTimeout")));
			CompleteRestore();
		}
		else
		{
			StartCoroutine(CoroutinePlatformSpecificRestore());
		}
	}
	
	// Called to complete the PlatformSpecific purchasing processes
	protected void CompleteRestore()
	{
		isProcessing = false;
		transactionsRestored(_currentProcessingResult);
	}

#endregion

#region Loading / Validation

	// Called to load stored information of all the packs - saved as receipts
	protected virtual void LoadPurchasedReceipts()
	{
		// Query for receipts, populate _purchasedPacks
		List<IAPPackID> toLoad = GetAllPackIDs();
		foreach(var pack in toLoad)
		{
			if(WasExpansionPackPurchased(pack))
			{
				_purchasedPacks.Add(pack);
			}
		}
	}
	
	// Called to determine if a Pack was listed in your purchases
	protected bool WasExpansionPackPurchased(IAPPackID purchaseID)
	{
		// A receipt matches only the hash recomputed now from this device's id, compared
		// ordinally.
		string stored = string.Empty;
		
		switch(purchaseID)
		{
		case IAPPackID.Locust:
		{
		    stored = PlayerPrefs.GetString(kLocustKey, string.Empty); break;
		}
		default: return false;
		}
		
		if(string.IsNullOrEmpty(stored))
			return false;
		
		return string.Equals(stored, GetEncryptedReceiptForPack(purchaseID), StringComparison.Ordinal);
	}
	
	// Called to set a Pack as purchased
	protected void SetExpansionPurchased(IAPPackID purchasedID)
	{
		// Stores the hash, not the pack name. Save writes it out at once.
		string encrypted = GetEncryptedReceiptForPack(purchasedID);
		
		switch(purchasedID)
		{
		case IAPPackID.Locust:
		{
		    PlayerPrefs.SetString(kLocustKey, encrypted);
		    break;
		}
		default: break;
		}
		
		PlayerPrefs.Save();
		
		// The check keeps the list free of duplicates.
		if(_purchasedPacks.Contains(purchasedID) == false)
			_purchasedPacks.Add(purchasedID);
	}

	// DEBUG ONLY METHOD
	protected void SetExpansionNotPurchased(IAPPackID toReturnID)
	{
		switch(toReturnID)
		{ 
		case IAPPackID.Locust:
		{
		    PlayerPrefs.DeleteKey(kLocustKey); break;
		}
		default:break;
		}
		
		PlayerPrefs.Save();
		
		_purchasedPacks.Remove(toReturnID);
	}

	// Generates an encrypted hash to compare from IAPPackID
	protected string GetEncryptedReceiptForPack(IAPPackID packToEncrypt)
	{
		// Hashed text is the pack name, the delimiter, then the device id; unknown packs give an
		// empty string.
		string receipt = string.Empty;
		switch(packToEncrypt)
		{
		case IAPPackID.Locust:
		{
		        receipt = IAPPackID.Locust.ToString(); break;
		}
		default: return string.Empty;
		}
		
		// Add a delimiter that won't interfere with a random identifier
		receipt += kReceiptDelimiter;
		
		// Add the device identifier
		receipt += SystemInfo.deviceUniqueIdentifier;
		
		// byte array representation of that string
		SHA256 crypt = new SHA256Managed();
		byte[] encryptedBytes = crypt.ComputeHash(Encoding.UTF8.GetBytes(receipt));
		string encryptedString = string.Empty;
		
		foreach(var encryptedByte in encryptedBytes)
		{
			// Each byte is written in decimal with no padding, e.g. bytes 7 and 200 give "7200",
			// so the length varies from 32 to 96 characters.
			encryptedString += encryptedByte.ToString();
		}
		
		return encryptedString;
	}

#endregion
}
