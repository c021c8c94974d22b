/*
 * Fills the loading screen each time it is enabled with a random localized tip (title, description
 * and icon sprite name) and a background texture chosen from the active mission. The texture is
 * unloaded again when the screen is disabled. GetStringIDForMissionID maps a mission to the suffix
 * used in the background's resource path and is public for use elsewhere.
 */
using System;
using UnityEngine;

public class GameUILoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Tips are numbered from 1 up to this value in the localization keys.
    /// </summary>
    private const int kNumTips = 21;
    public UITexture TextureLoadingBG;
    public UILabel LblTitle;
    public UILabel LblDescription;
    public UISprite SpriteIcon;

    private void OnEnable()
    {
        // Unity's integer Random.Range excludes its upper bound, so the result runs from 1 to
        // kNumTips inclusive.
        int tipIndex = UnityEngine.Random.Range(1, kNumTips + 1);

        // Keys follow the pattern UI_Tip{n}_Title, for example UI_Tip7_Title for tip 7; the title
        // is shown in lower case.
        LblTitle.text = Localization.Get(string.Format("UI_Tip{0}_Title", tipIndex)).ToLower();
        LblDescription.text = Localization.Get(string.Format("UI_Tip{0}_Description", tipIndex));
        SpriteIcon.spriteName = Localization.Get(string.Format("UI_Tip{0}_Icon", tipIndex));

        var path = GetLoadingResourcePathForCampaign(PersistentGameObject.Instance.ActiveMission);
        // Loaded from a Resources folder under Textures, for example
        // Textures/LoadingScreens/loading_screen_3 for Campaign3.
        TextureLoadingBG.mainTexture = Resources.Load<Texture2D>("Textures/" + path);
    }

    private void OnDisable()
    {
        // The texture is cleared from the widget before it is unloaded, so the widget doesn't keep
        // referring to the freed asset.
        var oldTex = TextureLoadingBG.mainTexture;
        TextureLoadingBG.mainTexture = null;
        Resources.UnloadAsset(oldTex);
    }

    private string GetLoadingResourcePathForCampaign(Mission.TypeID missionID)
    {
        var missionString = GetStringIDForMissionID(missionID);
        // Missions that reach the default case fall back to one fixed background.
        if (string.IsNullOrEmpty(missionString))
            return "LoadingScreens/loading_screen_9";

        return string.Format("LoadingScreens/loading_screen_{0}",missionString);
    }

    /// <summary>
    /// Returns the mission's ID text, such as "2A" or "U1", or an empty string for any mission not
    /// listed.
    /// </summary>
    public static string GetStringIDForMissionID(Mission.TypeID missionID)
    {
        switch (missionID)
        {
            case Mission.TypeID.Campaign2A:
                return "2A";
            case Mission.TypeID.Campaign2B:
                return "2B";
            case Mission.TypeID.Campaign3:
                return "3";
            case Mission.TypeID.Campaign4A:
                return "4A";
            case Mission.TypeID.Campaign4B:
                return "4B";
            case Mission.TypeID.Campaign5:
                return "5";
            case Mission.TypeID.Campaign6:
                return "6";
            case Mission.TypeID.Campaign7A:
                return "7A";
            case Mission.TypeID.Campaign7B:
                return "7B";
            case Mission.TypeID.Campaign8A:
                return "8A";
            case Mission.TypeID.Campaign8B:
                return "8B";
            case Mission.TypeID.Campaign9:
                return "9";
            case Mission.TypeID.Campaign10A:
                return "10A";
            case Mission.TypeID.Campaign10B:
                return "10B";
            case Mission.TypeID.Campaign11A:
                return "11A";
            case Mission.TypeID.Campaign11B:
                return "11B";
            case Mission.TypeID.Campaign11C:
                return "11C";
            case Mission.TypeID.Campaign11D:
                return "11D";
            case Mission.TypeID.Campaign12A:
                return "12A";
            case Mission.TypeID.Campaign12B:
                return "12B";
            case Mission.TypeID.U1:
                return "U1";
            case Mission.TypeID.U2:
                return "U2";
            case Mission.TypeID.U3:
                return "U3";
            default:
                return string.Empty;
        }
    }
}
