/*
 * Mission detail panel built on the sliding dialog. Start subscribes to each reward slot and then
 * runs the base setup. Show slides the panel in and fills in the texts, the tutorial marker, the
 * location picture and the rewards for the given mission. Rewards use one of two layouts: a single
 * special-reward panel, or a row of unit reward slots filled in order from the visible rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICampaignMissionDetail : UICampaignDialogBase
{
	public UISprite SpriteTutorial = null;

	public UITexture TexLocationPicture = null;
	public UILabel LblLocDescription = null;

	public UILabel LblMissionGoalTitle = null;
	public UILabel LblMissionObjective = null;

	public UILabel LblRewardTitle = null;

	public GameObject ParentUnitRewards = null;
	public UIMissionReward[] Rewards = null;

	public GameObject ParentSpecialReward = null;
	public UITexture TexSpecial = null;
	public UILabel LblSpecial = null;

	private Mission _model;
	private Texture2D _texRaw;
	private string _streamingAssetsURL;
	
	public Mission Model
	{
		get { return _model; }
	}

	public override void Start()
	{
		for(int i = 0; i < Rewards.Length; i++)
		{
			Rewards[i].Selected += OnRewardSelected;
		}

		base.Start();

		_streamingAssetsURL = "file://" + Application.streamingAssetsPath + "/";
	}

	public void Show(Mission missionToShow)
	{
		AudioController.Play(SoundHookID.UI_PaperSlide);
		
		base.Show ();
		gameObject.SetActive(true);
		
		this._model = missionToShow;

		LblLocDescription.text = Mission.GetMissionDescription(_model.MissionID); 
		LblMissionObjective.text = Mission.GetMissionGoal(_model.MissionID);

		// The tutorial sprite appears only for the first campaign mission.
		SpriteTutorial.gameObject.SetActive(missionToShow.MissionID == Mission.TypeID.Campaign1);

		UITextureResourceWrapper.ResourceWrapperLoad(TexLocationPicture, GetCampaignMissionImageResourcePath(_model.MissionID));

		LoadMissionRewards();
	}

	public override void OnCloseDialog ()
	{
		base.Hide();
		AudioController.Play(SoundHookID.UI_PaperSlideOut);
	}

	public static string GetCampaignMissionImageResourcePath(Mission.TypeID mission)
	{
		// The enum name becomes part of the path, so TypeID.Campaign1 gives
		// "Campaign/Locations/MissionDetailCampaign1".
		return string.Format("Campaign/Locations/MissionDetail{0}", mission);
	}
	
	private void LoadMissionRewards()
	{
		List<MissionRewardBase> rewards = _model.Rewards;

		ParentSpecialReward.gameObject.SetActive(false);
		ParentUnitRewards.gameObject.SetActive(false);

		// The special layout is used only when the list holds exactly one reward and that reward
		// is a special reward. Any other list, including an empty one, uses the slot row.
		if(rewards.Count == 1 && rewards[0] is MissionRewardSpecialBase)
		{
			ParentSpecialReward.gameObject.SetActive(true);

			UITextureResourceWrapper.ResourceWrapperLoad(TexSpecial, rewards[0].IconResourcePath);
			LblSpecial.text = rewards[0].Description;
		}
		else
		{
			ParentUnitRewards.gameObject.SetActive(true);

			int visibleRewards = 0;
			MissionRewardBase reward = null;
			for(int i = 0; i < rewards.Count; i++)
			{
				// Stops once every slot is filled, so any further visible rewards are not shown.
				if(visibleRewards >= Rewards.Length)
				{
					break;
				}

				reward = rewards[i];
				// Hidden rewards take no slot: for rewards [A shown, B hidden, C shown], A goes to
				// slot 0 and C to slot 1.
				if(reward.ShowReward)
				{
					Rewards[visibleRewards].LoadReward(reward);
					NGUITools.SetActive(Rewards[visibleRewards].gameObject, true);

					visibleRewards++;
				}
			}

			// Turns off slots left over from a previous mission that had more visible rewards.
			for(int i = visibleRewards; i < Rewards.Length; i++)
			{
				NGUITools.SetActive(Rewards[i].gameObject, false);
			}
		}
	}

	private IEnumerator CoroutineLoadRawTexture(string fileName)
	{
		if(_texRaw == null)
		{
			_texRaw = new Texture2D(4, 4);
		}
		
		string url = _streamingAssetsURL + fileName;
		
		DebugBehaviour.Log("Accessing File: " + url);
		
		WWW www = new WWW(url);
		while(!www.isDone)
		{
			yield return null;
		}
		
		TexLocationPicture.mainTexture = www.textureNonReadable;
	}

	private void OnRewardSelected(MissionRewardBase selectedReward)
	{
	}

}
