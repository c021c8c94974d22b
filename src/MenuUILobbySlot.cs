/*
 * One player slot in a lobby list. LoadSlot fills it from a LobbyPlayer or shows a waiting
 * placeholder, and the Set methods toggle the ready, host, faction-change and name-edit elements.
 * Faction art is loaded by formatting the faction into resource paths and is unloaded on destroy.
 * Taps raise SlotFactionClicked only while the change marker is active, and name edits raise
 * SlotNameChanged. Both delegates start as empty lambdas, so invoking them needs no null check.
 */
using UnityEngine;
using System;

public class MenuUILobbySlot : MonoBehaviour
{
	// file path constants
	private const string kFactionIconPath = "Lobby/selection_{0}";
	private const string kFactionBGPath = "Lobby/art_{0}";
	
	/// members -----
	
	// Button click event
	public Action<MenuUILobbySlot> SlotFactionClicked = (a) => { };
	public Action<MenuUILobbySlot,string> SlotNameChanged = (a,b) => { };
	
	// nested view
	public UIInput LblPlayerName;
	public UISprite SpritePlayerNameBG;
	
	public UILabel LblIsHost;
	public UILabel LblIsReady;
	
	public UITexture TexPlayerFactionIcon;
	public UITexture TexPlayerFactionBG;
	public UITexture TexPlayerChange;
	
	// view model
	private	LobbyPlayer _model = null;
	
	// loaded resource tracking
	private Faction _loadedFaction = Faction.Bandit;
	
	public LobbyPlayer Model {
		get { return _model; }
	}
	
	public override	string ToString ()
	{
		return string.Format ("[MenuUILobbySlot: Model={0}]", Model);
	}
	
	void Awake()
	{
		Reset ();
	}
	
	void OnDestroy()
	{
		if ( TexPlayerFactionIcon != null ) {
			TexPlayerFactionIcon.ResourceWrapperUnload ();
		}
		
		if ( TexPlayerFactionBG != null ) {
			TexPlayerFactionBG.ResourceWrapperUnload ();
		}
	}
	
	
	/// methods -----
	
	public void Reset()
	{
		SetPlayerReady (false);
		SetIsHost (false);
		SetFactionChangeable (false);
		SetNameEditable (false);
	}
	
	public void LoadSlot( LobbyPlayer slotModel )
	{
		// An empty slot shows grey Uthuk art but records Bandit as loaded, so a later
		// SetFaction(Uthuk) still reloads and turns the icon white.
		if (slotModel == null) {
			TexPlayerFactionIcon.color = Color.gray;
			LblPlayerName.value = "Waiting...";
			SetNameEditable (false);
			
			TexPlayerFactionIcon.ResourceWrapperLoad (string.Format (kFactionIconPath, Faction.Uthuk));
			TexPlayerFactionBG.ResourceWrapperLoad (string.Format (kFactionBGPath, Faction.Uthuk));
			_loadedFaction = Faction.Bandit;
			return;
		}
		_model = slotModel;
		
		LblPlayerName.value = slotModel.PlayerName;
		SetPlayerReady (slotModel.IsReady);
		SetFaction (slotModel.Faction);
	}
	
	public void SetFactionChangeable(bool factionChangeAllowed)
	{
		TexPlayerChange.gameObject.SetActive (factionChangeAllowed);
	}
	
	public void SetPlayerReady(bool isReady)
	{
		LblIsReady.gameObject.SetActive (isReady);
	}
	
	public void SetIsHost(bool isHost)
	{
		LblIsHost.gameObject.SetActive (isHost);
	}
	
	public void SetFaction(Faction newFaction)
	{
		// Art reloads only when the faction differs from the last one loaded; two calls with the
		// same faction load the art once.
		if (_loadedFaction != newFaction) {
			// Writes back into the model, so a model must already be loaded through LoadSlot.
			_model.Faction = newFaction; // it may be changed externally via network
			TexPlayerFactionIcon.color = Color.white;
			
			TexPlayerFactionIcon.ResourceWrapperLoad (string.Format (kFactionIconPath, newFaction));
			TexPlayerFactionBG.ResourceWrapperLoad (string.Format (kFactionBGPath, newFaction));
			
			_loadedFaction = newFaction;
		}
	}
	
	public void SetNameEditable(bool isEditable)
	{
		LblPlayerName.collider.enabled = isEditable;
		SpritePlayerNameBG.gameObject.SetActive (isEditable);
	}
	
	/// interface hooks -----
	
	public void OnFactionClick()
	{
		// Clicks count only while the faction-change marker is shown, which SetFactionChangeable
		// controls.
		if( SlotFactionClicked != null && TexPlayerChange.gameObject.activeInHierarchy ){
			AudioController.Play(SoundHookID.UI_Button);
			SlotFactionClicked(this);
		}
	}
	
	public void OnPlayerNameUpdated()
	{
		AudioController.Play(SoundHookID.UI_Advance_Button_Tap);
		SlotNameChanged(this,LblPlayerName.value);
	}
}
