using UnityEngine;
using System.Collections.Generic;

public class NetID : MonoBehaviour {

    // Enter unique ID for network syncronization.
    // Non syncronized objects should be negative.
    [SerializeField]
    private int ID = -1;

    // Used to reference networked objects.
    static Dictionary<int, NetID> networkObjects = new Dictionary<int, NetID>();

    // Adds to the dictionary on awake.
    private void Awake()
    {
        // Only positive IDs are registered here; Add throws if another object already holds this
        // ID.
        if(ID > 0)
            networkObjects.Add(ID, this);
    }

    // Removes this object's entry on Destroy to ensure garbage collection is not blocked.
    private void OnDestroy()
    {
        NetID registered;
        if(networkObjects.TryGetValue(ID, out registered) && registered == this)
            networkObjects.Remove(ID);
    }

    // Set the ID of this object on the fly.
    public void SetID(int newID)
    {
        // Checked before removing the old entry, so a rejected change leaves this object
        // registered under its current ID.
        if(networkObjects.ContainsKey(newID))
            DebugBehaviour.LogError("Unable to set ID to: " + newID + " ID is already in the dictionary for object: " + networkObjects[newID]);
        else
        {
            if(ID >= 0)
                networkObjects.Remove(ID);
            networkObjects.Add(newID, this);
            ID = newID;
        }
    }

    /// <summary>
    /// Returns null for any ID not currently registered.
    /// </summary>
    public static GameObject ObjectForID(int netID)
    {
        // The ID may have been destroyed already or not added to the scene yet.
        return (networkObjects.ContainsKey(netID)) ? networkObjects[netID].gameObject : null;
    }
}
