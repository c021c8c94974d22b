using UnityEngine;

/// <summary>
/// Handles campaign menu display control of the uthuk missions button.
/// </summary>
public class CampaignMenuController : MonoBehaviour
{
	#region Interface

	/// <summary>
	/// Update unlocked / locked colour of Uthuk missions button text.
	/// </summary>
	public void UpdateUthukMissionsButton(bool glowText=false)
	{
        // Without a label assigned, this does nothing.
        if (LabelUthukMissions != null)
        {
            LabelUthukMissions.color = IAPController.UnlockedDLC1 ? MenuPickMissionListItem.kColorUnlocked : MenuPickMissionListItem.kColorLocked;
        }
	}
	
	#endregion

	#region Members

	[SerializeField] public UILabel LabelUthukMissions = null;
	
	#endregion
	
	#region Unity
	
	/// <summary>
	/// Refreshed on both events so a purchase made while the menu was hidden shows when it reopens.
	/// </summary>
	void Awake()
	{
		UpdateUthukMissionsButton();
	}
	
	void OnEnable()
	{
		UpdateUthukMissionsButton();
	}
	
	#endregion
}
