/*
 * Puts a help text into a tooltip panel, chosen by the label of the first Text under this object.
 * Game-mode names and class-mode names each get their own hint; any other label gives an empty
 * panel. ShowTooltip activates the panel and then writes the text; HideTooltip clears the text and
 * then deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour 
{
    /// <summary>
    /// Panel that is switched on and off; the first Text under it receives the hint.
    /// </summary>
    public RectTransform _tooltip;
    public Text _tooltipText;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// The panel is activated before its Text is looked up, because GetComponentInChildren skips
    /// inactive objects by default.
    /// </summary>
    public void ShowTooltip()
    {
        _tooltip.gameObject.SetActive(true);
        // Labels must match exactly and case-sensitively. "All Automatic", with its space, matches
        // the label that UIManager's class-mode cycle writes.
        if (GetComponentInChildren<Text>().text.ToString() == "Rumble")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Last player to touch the Ball before it enters scores 1 point.";
        }
        else if (GetComponentInChildren<Text>().text.ToString() == "RandomRumble")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Boring ...";
        }
        else if (GetComponentInChildren<Text>().text.ToString() == "Bomb")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Act as a Team and put the ball in the highlighted goal before the time expires.";
        }
        else if (GetComponentInChildren<Text>().text.ToString() == "Offense")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Claim a goal and bring the Ball in!\n\nOwn goal = 3 points.\nOther Goal = 1 point.";
        }
        else if (GetComponentInChildren<Text>().text.ToString() == "Defense")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Claim a goal and defend it!\n\nOwn goal = -1 life.\nOther goal = 1 life.";
        }
        else if (GetComponentInChildren<Text>().text.ToString() == "Regular")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Claim a goal.\n\nOwn goal = 1 point for other players.\nOther goal = 1 point.";
        }
        else if (GetComponentInChildren<Text>().text.ToString() == "Free")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Change Class\nwhenever you want.\nUse [LB] and [RB]\n\n\nOrder\nHunter->Mage->\nRogue->Warrior";

        }
        else if (GetComponentInChildren<Text>().text.ToString() == "Locked")
        {
            _tooltip.GetComponentInChildren<Text>().text = "You can't change Class after the match started.";

        }
        else if (GetComponentInChildren<Text>().text.ToString() == "Automatic")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Change scoring\nplayer's class.\n\nOrder\nHunter->Mage->\nRogue->Warrior";

        }
        else if (GetComponentInChildren<Text>().text.ToString() == "All Automatic")
        {
            _tooltip.GetComponentInChildren<Text>().text = "Change class\nof all players\nwhen scoring.\n\nOrder\nHunter->Mage->\nRogue->Warrior";

        }
        else
        {
            // An unmatched label, for example a map name, leaves the panel visible but empty.
            _tooltip.GetComponentInChildren<Text>().text = string.Empty;
        }
    }

    public void HideTooltip()
    {
        // Cleared on hide so reopening the panel never shows a stale hint; cleared before the panel
        // is deactivated, since an inactive panel's Text can't be found.
        _tooltip.GetComponentInChildren<Text>().text = string.Empty;
        _tooltip.gameObject.SetActive(false);
    }
}
