/*
 * Adds one GooglePlayMatchmakingService component to its own GameObject in Awake and exposes it
 * through the static Instance; once Instance is set, a later factory destroys itself instead.
 */
using UnityEngine;

public class MatchmakingServiceFactory : MonoBehaviour {

    private static MatchmakingService _instance;

    public static MatchmakingService Instance
    {
        get { return _instance; }
    }
		
    void Awake()
    {        
        //Destroys duplicates, for safety.
        if (_instance != null && _instance != this) 
        {
            Debug.Log("Trying to recreate Matchmaking service. Destroying Factory.");
            Destroy(this);
            return;
        }
        // Create platform matchmaking service
		_instance = gameObject.AddComponent("GooglePlayMatchmakingService") as MatchmakingService;
        Debug.Log("Prime31: starting google matchmaking");
    }        
}
