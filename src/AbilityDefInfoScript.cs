/*
 * Fills a panel of text fields with an action's name, a flavor string the caller supplies, and a
 * line giving the action's size requirement. SetText is the only public entry point and writes all
 * three fields in one call.
 */
using TMPro;
using UnityEngine;

public class AbilityDefInfoScript : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _additionalText;

    [SerializeField]
    private TMP_Text _flavorText;
    [SerializeField]
    private TMP_Text _actionName;
    [SerializeField]
    private GameObject _button1;
    [SerializeField]
    private GameObject _button0;

    [SerializeField]
    private UnitInfoScript _UnitInfo;

    public void SetText(ActionDefInstance a, string flavorText)
    {
        _actionName.text = a.actionName;
        _flavorText.text = flavorText;
        SetAdditionalText(a);
    }

    private void SetAdditionalText(ActionDefInstance a)
    {
        string requiredString = GetRequiredSizeText(a);

        _additionalText.text = requiredString;
    }

    /// <summary>
    /// A minSize of 0 gives an empty string, so no requirement line is shown; a minSize of 3 gives
    /// "required size (3)".
    /// </summary>
    private string GetRequiredSizeText(ActionDefInstance a)
    {
        if (a.minSize == 0)
        {
            return "";
        }

        return "required size (" + a.minSize + ")";
    }
}
