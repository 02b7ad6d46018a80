using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level button on the campaign map. GameManager unlocks it by progress; choosing it opens the
/// level popup, whose Play button loads the level.
/// </summary>
public class TempMenuButton : MonoBehaviour
{
    public string SceneName;
    /// <summary>
    /// Zero-based level index, as in GameManager.CampaignLevelNames.
    /// </summary>
    public int MapIndex;

    MapScript mapScript;

    public void SetEnabled(bool isEnabled)
    {
        GetComponent<Button>().interactable = isEnabled;
    }

    public void SetMapScript(MapScript ms)
    {
        mapScript = ms;
    }

    /// <summary>
    /// Shows the level name on the map and opens the popup for this level. The map puts its own
    /// label back once the popup closes.
    /// </summary>
    public void LoadLVL()
    {
        mapScript.UpdateLevelLabel(SceneName);
        mapScript.m_CampaignMapPopup.Show(MapIndex, GetComponent<Button>());
    }
}
