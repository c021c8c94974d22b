using UnityEngine;
using System;

/// <summary>
/// Base service with no-op defaults; delegates start as empty lambdas so they can be invoked
/// without null checks.
/// </summary>
public class MatchmakingService : MonoBehaviour
{    
    public Action MatchFound = ()=>{};
    public Action<string> ReadyToCreateChannelPassword = (a)=>{};
    public Action<int,string> ReadyToJoinChannelWithPassword = (a,b)=>{};

    public Action MatchmakerCancel = ()=>{};
    
    //========== SINGLETON
	private static MatchmakingService _instance;
		
	public Action InviteReceivedEvent = ()=>{};

    //========== PUBLIC API
    // To start matchmaking using UI
	public virtual void StartMatchMakingUI()
	{
    }

	public virtual void ShowFriendInviteMatchmaking()
	{
	}

    // When match is found, code that sends this event 
    // To the other player, so he can join
	public virtual void SendChannelInfoToPeers()
	{
    }
    
    public virtual void Authenticate()
    {   
    }
    
    public virtual void Disconnect()
    {   
    }
    
    public virtual bool InProgress()
    {
        return false;
    }
    
    public virtual string PlayerName()
    {
        return null;
    }
    
    // Debug
    public virtual bool isHost()
    {
        return false;
    }
    
    public virtual void disableInvitation()
    {
    }
    
    public virtual void enableInvitation()
    {
    }
}
