using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region IAPManagerDebug
/// <summary>
/// Answers every request a frame later without a store. A purchase reports success only if the pack
/// is already in the purchased list, since nothing here marks it purchased.
/// </summary>
public class IAPManagerDebug : IAPManager {
	#region Platform Specific Methods

	// Init platform specific tasks, called when the Awake is called and the System is prepared
	protected override void PlatformSpecificStartup() 
	{}
	
	// Platform specific shutdown methods, called during OnDestroy
	protected override void PlatformSpecificShutdown() 
	{}

	// Async Methods should do error checking, etc and (at the end) call the CompleteProductInfoRetrieval or CompleteProductInfoRetrieval methods
	
	// Platform specific async product info retrieval
	protected override IEnumerator CoroutinePlatformSpecificProductInfoRetrieval(List<IAPPackID> packsToRetrieve)
	{
		// Waiting one frame makes the completion callback fire after the caller's StartCoroutine
		// returns.
		yield return null;
		
		ComposeAllProductInformationLocally(packsToRetrieve);
	}
	
	// Platform specific async IAP transaction
	// Should check for system permissions, valid Purchase ID, process the purchase (opening any needing dialogs) and, once prepared, call the CompletePurchase method
	protected override IEnumerator CoroutinePlatformSpecificPurchase(IAPPackID toPurchaseID)
	{
		yield return null;
		
		CompletePurchase(toPurchaseID);
	}

	// Platform specific async IAP restoration
	protected override IEnumerator CoroutinePlatformSpecificRestore()
	{
		yield return null;
		
		CompleteRestore();
	}

	#endregion
}
#endregion
