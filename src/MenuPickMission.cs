/*
 * Builds the replay-mission list for one of two campaigns and shows details for the chosen
 * mission. Initialize sets the group and title, then OnEnable fetches that group's missions, grows
 * the pooled list items as needed, marks each one locked or unlocked, and auto-selects one.
 * Clicking an item moves the shared selection sprite and fills in the description, image, goal
 * and, for expansion missions, the unit-unlock rewards. It also stores the mission ID that
 * StartSelectedMission later loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Implements the logic behind the Pick Mission Menu
/// </summary>
public class MenuPickMission : MonoBehaviour
{
    public enum PickMissionGroup
    {
        DaqanCampaign,
        UthukCampaign,
    }

	
    public UIScrollView     ScrollMissions;
    public UIGrid           LayoutMissions;
    public UISprite         SpriteSelection;
    public GameObject       PrefabMissionPicker;
    public GameObject       ParentSelection;
    public UITexture        TextureMission;
    public UILabel          LblDescription;
    public UILabel          LblGoal;
    public UITable          LayoutText;
    public UILabel          LblMenuTitle;
    [SerializeField]
    private Transform       RewardsParent;
    [SerializeField]
    private UILabel         LblRewardDescription;
    [SerializeField]
    private UIMissionReward[] RewardUIElements;
	
    private Mission.TypeID              _curID;
    private bool                        _isLoading;
    /// <summary>
    /// Stays at the enum default, DaqanCampaign, unless Initialize is called before the object is
    /// enabled.
    /// </summary>
    private PickMissionGroup            _groupType;
	/// <summary>
	/// Pool of list items that only grows; slots beyond the current mission count are hidden
	/// instead of destroyed.
	/// </summary>
	private List<MenuPickMissionListItem> _visibleMissionItems = new List<MenuPickMissionListItem>();

    public void Initialize(PickMissionGroup group)
    {
        this._groupType = group;

        if (this.LblMenuTitle != null)
        {
            this.LblMenuTitle.text = group == PickMissionGroup.DaqanCampaign
                ? Localization.Get("UI_MainMenu_ReplayMission")
                : Localization.Get("UI_MainMenu_UthukMissions");
        }
    }


	private void OnEnable()
	{
        List<Mission.TypeID> allMissions;
        List<Mission.TypeID> unlockedMissions;
        if (this._groupType == PickMissionGroup.DaqanCampaign)
        {
            allMissions = Mission.GetAllCampaignMissions();
            // The predicate keeps only unlocked missions whose expansion-campaign membership
            // matches the chosen group, so they line up with that group's full list.
            unlockedMissions = GameUnlocks.GetUnlockedMissions(missionId => !Mission.IsExpansion1CampaignMission(missionId));
        }
        else // uThuk campaign
        {
            allMissions = Mission.GetAllExpansion1Missions();
            unlockedMissions = GameUnlocks.GetUnlockedMissions(missionId => Mission.IsExpansion1CampaignMission(missionId));
        }
        // Both lists are sorted, so the list shows missions in ID order and the auto-select pass
        // below walks them in that order.
        unlockedMissions.Sort();
        allMissions.Sort();

        this.ParentSelection.SetActive(false);
        this.SpriteSelection.gameObject.SetActive(true);

        this.GenerateEnoughListItems(allMissions.Count);

        Mission.TypeID missionId;
        MenuPickMissionListItem uiMissionSlot = null;
        bool isMissionUnlocked = false;
        MenuPickMissionListItem missionToAutoSelect = null;
        for (int i = 0; i < this._visibleMissionItems.Count; i++)
        {
            uiMissionSlot = this._visibleMissionItems[i];
            if (i >= allMissions.Count)
            {
                uiMissionSlot.gameObject.SetActive(false);
            }
            else
            {
                missionId = allMissions[i];

                uiMissionSlot.gameObject.SetActive(true);
                isMissionUnlocked = unlockedMissions.Contains(missionId);
                uiMissionSlot.LoadModel(allMissions[i], isMissionUnlocked);

                // The first mission in the list or the most recent unlocked mission is set to auto-select
                // after we finish parsing all the valid missions
                if (isMissionUnlocked || i == 0)
                {
                    // Later matches overwrite earlier ones, so the result is the last unlocked
                    // mission in sorted order, or slot 0 if none is unlocked; e.g. missions A, B,
                    // C, D with A and B unlocked selects B.
                    missionToAutoSelect = uiMissionSlot;
                }
            }
        }

        this.LayoutMissions.Reposition();
        this.ScrollMissions.ResetPosition();
        this.ScrollMissions.RestrictWithinBounds(true);

        // With no unlocked missions, nothing is selected and the selection sprite is hidden, so
        // the detail panel stays inactive from the step above.
        if (unlockedMissions != null && unlockedMissions.Count > 0)
        {
            this.HandleMenuItemClicked(missionToAutoSelect);
        }
        else
        {
            this.SpriteSelection.gameObject.SetActive(false);
        }
	}

	
	private void OnDestroy()
    {
        foreach (var listItem in this._visibleMissionItems)
        {
            listItem.Clicked -= HandleMenuItemClicked;
        }

        UITextureResourceWrapper.ResourceWrapperUnload(this.TextureMission);
	}

	
	/// <summary>
	/// Adds items only until the pool reaches numListItems; a smaller count leaves the pool
	/// unchanged. The handler is removed before it is added, so an item is never subscribed twice.
	/// </summary>
	public void GenerateEnoughListItems(int numListItems)
	{
		while (this._visibleMissionItems.Count < numListItems)
		{
			GameObject missionGO = NGUITools.AddChild(this.LayoutMissions.gameObject, this.PrefabMissionPicker);
			if (missionGO != null)
			{
				MenuPickMissionListItem listItem = missionGO.GetComponent<MenuPickMissionListItem>();
				if (listItem != null)
				{
					listItem.Clicked -= HandleMenuItemClicked;
					listItem.Clicked += HandleMenuItemClicked;
					this._visibleMissionItems.Add(listItem);
				}
			}
		}
	}

	
	public void StartSelectedMission()
	{
        AudioController.Play(SoundHookID.UI_LaunchMission);

		// The launch sound plays on every press, but only the first press starts a load; this
		// class never resets the flag.
		if (this._isLoading)
			return;
		
		// Clears any custom mission XML and removes a leftover CampaignData component before
		// loading the mission built from _curID.
		PersistentGameObject.Instance.CustomMissionXML = null;
		CampaignData cData = PersistentGameObject.Instance.GetComponent<CampaignData>();
		if (cData != null)
		{
			// Campaigns no longer use the CampaignData component for mission management.
			Object.Destroy(cData);
		}
		
        this._isLoading = true;
		// _curID is the value last stored by LoadSelectedMission; it becomes the active mission
		// before its map scene is loaded.
		Mission mission = new Mission(this._curID);
        PersistentGameObject.Instance.ActiveMission = this._curID;
        TestFlightSDK.PassCheckpoint("Loading Replay Mission: " + this._curID);
        LevelLoader.Instance.LoadMap(mission.MapScene);
	}

	private void HandleMenuItemClicked(MenuPickMissionListItem clickedItem)
	{
		if (clickedItem == null)
			return;

        this.SpriteSelection.gameObject.SetActive(true);
        // Hands the shared selection sprite to the clicked item, then loads that item's mission
        // details.
        clickedItem.SetSelected(this.SpriteSelection);
		LoadSelectedMission(clickedItem.Model);
	}

	private void LoadSelectedMission(Mission.TypeID missionToLoad)
    {
		this.ParentSelection.gameObject.SetActive(true);

        this.LblDescription.text = Mission.GetMissionDescription(missionToLoad);
        UITextureResourceWrapper.ResourceWrapperLoad(this.TextureMission, UICampaignMissionDetail.GetCampaignMissionImageResourcePath(missionToLoad));

        if (this.RewardsParent != null)
        {
            // The rewards block is shown only for expansion-campaign missions.
            this.RewardsParent.gameObject.SetActive(Mission.IsExpansion1CampaignMission(missionToLoad));
        }
        if (Mission.IsExpansion1CampaignMission(missionToLoad))
        {
            if (this.RewardUIElements != null)
            {
                // Hide any existing items
                for (int i = 0; i < this.RewardUIElements.Length; i++)
                {
                    // Every reward slot is hidden first, so slots filled for a previously selected
                    // mission don't stay visible.
                    this.RewardUIElements[i].gameObject.SetActive(false);
                }
            }

            if (Mission.IsExpansion1CampaignMission(missionToLoad))
            {
                List<MissionRewardBase> skirmishRewards = GetSkirmishRewards(missionToLoad);

                if (skirmishRewards != null && this.RewardUIElements != null)
                {
                    int rewardIndex = 0;

                    for (int i = 0; i < skirmishRewards.Count; i++)
                    {
                        // Only load in valid items!
                        if (rewardIndex < this.RewardUIElements.Length
                            && skirmishRewards[i] != null
                            && skirmishRewards[i] is MissionRewardUnitUnlock)
                        {
                            // Only unit-unlock rewards are shown, packed into slots in order until
                            // the slots run out; e.g. rewards [other, unitA, unitB] with one slot
                            // shows unitA and drops unitB. The description label ends up with the
                            // last shown reward's description.
                            this.RewardUIElements[rewardIndex].LoadReward(skirmishRewards[i]);
                            this.RewardUIElements[rewardIndex].gameObject.SetActive(true);

                            // Now hook up the reward's description
                            if (this.LblRewardDescription != null)
                            {
                                this.LblRewardDescription.text = skirmishRewards[i].Description;
                            }

                            rewardIndex++;
                        }
                    }
                }
            }
        }
        
		this.LblGoal.text = Mission.GetMissionGoal(missionToLoad);

        // Re-lays out the text table after the description and goal change size.
        this.LayoutText.Reposition();

        // Stored last; StartSelectedMission launches this ID.
        this._curID = missionToLoad;
	}

    /// <summary>
    /// Prepared to read XML document for campaign and skirmish missions
    /// </summary>
    /// <param name="missionToParse">The mission to parse in our XML document</param>
    /// <returns>The full list of rewards granted after completing this mission</returns>
    private static List<MissionRewardBase> GetSkirmishRewards(Mission.TypeID missionToParse)
    {
        XElement missionParsed = Mission.LoadMissionXML(missionToParse);
        if (missionParsed == null)
        {
            // Returns null when the mission's XML can't be loaded, and the caller then shows no
            // rewards.
            return null;
        }

        return Mission.ParseRewards(missionParsed);
    }
}
