/*
 * Fills a unit stat panel from either a unit definition or a live unit. It can also show a
 * two-button action section: pressing a button shows that action's name, range, text and size
 * requirement. For a live unit, each stat is colored by comparing it with the definition's base
 * value. For a definition, a temporary unit is created only to read its actions. myU and myUSO
 * record which kind of source was shown last, and button clicks use them to decide whether the
 * buttons stay freely selectable.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitInfoScript : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _name;
    [SerializeField]
    private TMP_Text _flavorText;
    [SerializeField]
    private TMP_Text _maxSizeValue;
    [SerializeField]
    private TMP_Text _movesValue;
    [SerializeField]
    private TMP_Text _rangeValue;
    [SerializeField]
    private TMP_Text _strengthValue;
    [SerializeField]
    private TMP_Text _tier;
    [SerializeField]
    private GameObject _icon;

    //   ACTIONS

    //if populated, define if we should display ability info of the unit (if do, must populate abilityInfo)
    [SerializeField]
    private bool _showAbilityInfo;
    [SerializeField]
    private GameObject _abilityInfo;
    [SerializeField]
    private TMP_Text _additionalText;
    [SerializeField]
    private TMP_Text _actionFlavorText;
    [SerializeField]
    private TMP_Text _actionRange;
    [SerializeField]
    private TMP_Text _actionName;
    [SerializeField]
    private GameObject _button1;
    [SerializeField]
    private GameObject _button0;
    [SerializeField]
    private GameObject _backdropDark;
    [SerializeField]
    private GameObject _backdropLight;
    [SerializeField]
    private Color _buffed;
    [SerializeField]
    private Color _nerfed;
    [SerializeField]
    private Color _normal;
    private BaseUnit myU;
    private BaseUnitSO myUSO; 

    [SerializeField]
    private bool _isThemed;
    [SerializeField]
    private List<TMP_Text> _textList;

    private bool _actionsFree = false;
    /// <summary>
    /// When true, clicking an action button on a live unit also makes the buttons freely
    /// selectable, as always happens for a definition.
    /// </summary>
    public bool _actionsAreFree = false;
    // Start is called before the first frame update
    void Start()
    {
        // Turns the ability section off when no object is assigned, so SetUnitInfo and
        // SetActionInfo skip it.
        if(_abilityInfo == null)
        {
            _showAbilityInfo = false;
        }
      
    }

 
    public void SetShowAbilityInfo(bool state)
    {
        // Needs _abilityInfo to be assigned, because it is activated directly.
        _abilityInfo.SetActive(state);
        _showAbilityInfo = state;
    }

    public void SetAbilityInfoText(ActionDefInstance a, string flavorText)
    {
        _actionName.text = a.actionName;
        _actionRange.text = "Range " + a.range;
        _actionFlavorText.text = flavorText;
        SetAbilityAdditionalText(a);
    }

    private void SetAbilityAdditionalText(ActionDefInstance a)
    {
        string requiredString = GetRequiredSizeText(a);

        _additionalText.text = requiredString;
    }

    private string GetRequiredSizeText(ActionDefInstance a)
    {
        // Example: minSize 0 gives an empty string, and minSize 2 gives "required size (2)".
        if(a.minSize == 0)
        {
            return "";
        }

        return "required size (" + a.minSize + ")";
    }

    public void SetVisible(bool state)
    {
        // Hides or shows the two action buttons together with the whole panel.
        _button0.SetActive(state);
        _button1.SetActive(state);
        this.gameObject.SetActive(state);
    }

    public void SetUnitInfo(BaseUnitSO baseUnitSO, bool showFlavour)
    {
        myUSO = baseUnitSO;
        // Clearing myU means that, without the ability section, a later SetActionInfo logs an
        // error instead of using a previous unit.
        myU = null;
        if (_showAbilityInfo && _abilityInfo != null)
        {
            //create a temp instance of the unit to get action strings.  
            myU = UnitFactory.CreateUnit(0, 0, myUSO);
            SetUnitActionButtonDisplay(myU);
            SetActionInfo(0);
            SetActionButtonsFree(0);
        }

        // Definition stats have no live value to compare against, so they use black or the theme's
        // first text color instead of the buffed or nerfed colors.
        Color textColor = Color.black;
        var theme = StaticInstance<TopLevelGameManager>.Instance.getTheme();
        if (theme != null && _isThemed)
        {
            textColor = theme.TextColor1;
        }

        _icon.GetComponent<UnityEngine.UI.Image>().sprite = baseUnitSO.sprite;
        _name.text = baseUnitSO.getName();
        _movesValue.text = baseUnitSO.definition.speed.ToString();
        _movesValue.color = textColor;
        _maxSizeValue.text = baseUnitSO.definition.maxSize.ToString();
        _maxSizeValue.color = textColor;
        _rangeValue.text = baseUnitSO.definition.range.ToString();
        _rangeValue.color = textColor;
        _strengthValue.text = baseUnitSO.definition.damage.ToString();
        // A base damage of 0 is shown as "-" instead of "0".
        if (baseUnitSO.definition.damage == 0)
        {
            _strengthValue.text = "-";
        }
        _strengthValue.color = textColor;
   
        if (_flavorText != null)
        {
            if (showFlavour)
            {
                _flavorText.text = baseUnitSO.FlavorText;
            } else
            {
                _flavorText.text = "";
            }
        }
    }

    /// <summary>
    /// Returns _buffed when the live stat is above the definition value and _nerfed when it is
    /// below. Equal values use the theme's text color if the panel is themed and a theme exists,
    /// otherwise _normal. Example: speed 4 against a base of 3 gives _buffed.
    /// </summary>
    private Color GetColor(int stat, int def)
    {
        if(stat > def)
        {
            return _buffed;
        } else if (stat == def)
        {
            if (_isThemed && StaticInstance<TopLevelGameManager>.Instance.getTheme() != null)
            {
                return StaticInstance<TopLevelGameManager>.Instance.getTheme().TextColor1;
            }
            return _normal;    
        } else if (stat < def)
        {
            return _nerfed;
        }
        return Color.black;
    }

    public void SetUnitInfo(BaseUnit baseUnit, bool showFlavour)
    {
        myU = baseUnit;
        // Clearing myUSO makes OnClickActionButton treat the panel as showing a live unit.
        myUSO = null;

        Debug.Log("SetUnitInfo for BaseUnit " + myU.getName());

        if (_showAbilityInfo&& _abilityInfo != null)
        {
            // For a live unit, each button reflects whether its action can be done now, and no
            // action is preselected.
            SetUnitActionButtonDisplay(baseUnit);
        }

        _icon.GetComponent<UnityEngine.UI.Image>().sprite = baseUnit.unitType.sprite;
        _name.text = baseUnit.getName();
        _movesValue.text = baseUnit.stats.speed.ToString();
        _movesValue.color = GetColor(baseUnit.stats.speed, baseUnit.unitType.definition.speed);
        _maxSizeValue.text = baseUnit.stats.maxSize.ToString();
        _maxSizeValue.color = GetColor(baseUnit.stats.maxSize, baseUnit.unitType.definition.maxSize);
        _rangeValue.text = baseUnit.stats.range.ToString();
        _rangeValue.color = GetColor(baseUnit.stats.range, baseUnit.unitType.definition.range);
        _strengthValue.text = baseUnit.stats.damage.ToString();
        _strengthValue.color = GetColor(baseUnit.stats.damage, baseUnit.unitType.definition.damage);
        // The dash depends on the base damage, so a unit with base 0 shows "-" even if its current
        // damage is higher, while keeping the color from GetColor.
        if(baseUnit.unitType.definition.damage == 0)
        {
            _strengthValue.text = "-";
        }
        if (showFlavour)
        {
            // Unlike the definition overload, this overload does not check _flavorText for null,
            // so the field must be assigned when showing live units.
            _flavorText.text = baseUnit.unitType.FlavorText;
        }
        else
        {
            _flavorText.text = "";
        }
    }

    public void SetActionButtonsFree(int selectedIndex)
    {
        _actionsFree = true;
        // Enables both buttons, then, when a unit is held, disables the one at selectedIndex to
        // mark it as the current choice; any index other than 0 disables button 1.
        _button0.GetComponent<Button>().interactable = true;
        _button1.GetComponent<Button>().interactable = true;
        if (myU != null)
        {
            if(selectedIndex == 0)
            {
                _button0.GetComponent<Button>().interactable = false;
            }
            else
            {
                _button1.GetComponent<Button>().interactable = false;
            }
        }
    }

    private void SetUnitActionButtonColor(Color col, GameObject button)
    {
        button.GetComponent<Image>().color = col;
    }

    private void SetUnitActionButtonText(string s, GameObject button)
    {
        button.GetComponentInChildren<TMP_Text>().text = s;
    }

    public void SetUnitActionButtonDisplay(BaseUnit u)
    {
        // Button 1 appears only for units with two or more actions; button 0 is always filled in,
        // so the unit needs at least one action.
        if (u.GetActionCount() < 2)
        {
            _button1.SetActive(false);
        } else
        {
            _button1.SetActive(true);
            SetUnitActionButtonText(u.GetActionDisplayName(1), _button1);
            SetUnitActionButtonColor(u.GetActionDef(1).actionButtonColor, _button1);
            // Interactable comes from CanDoAction; SetActionButtonsFree can later override it.
            _button1.GetComponent<Button>().interactable = u.CanDoAction(1);
        }
        SetUnitActionButtonText(u.GetActionDisplayName(0), _button0);
        SetUnitActionButtonColor(u.GetActionDef(0).actionButtonColor, _button0);
        _button0.GetComponent<Button>().interactable = u.CanDoAction(0);
    }

    

    /// <summary>
    /// Reads the action definition and text from myU, so it works only after a SetUnitInfo overload
    /// has set myU; the definition overload sets it only when the ability section is shown.
    /// </summary>
    public void SetActionInfo(int actionNum)
    {
        if (!_showAbilityInfo)
        {
            return;
        }
        if (myU == null)
        {
            Debug.LogError("myU is null!");
            return;
        }
        Debug.Log("SetActionInfo for " + myU.getName());
        var actionDef = myU.GetActionDefInstance(actionNum);
        var flavorText = myU.GetActionText(actionNum);

        SetAbilityInfoText(actionDef, flavorText);
    }

    public void OnClickActionButton(int i)
    {
        SetActionInfo(i);

        // For a definition, or when _actionsAreFree is set, a click disables the clicked button
        // and enables the other; otherwise a live unit keeps its CanDoAction states.
        if(myUSO != null || _actionsAreFree)
        {
            SetActionButtonsFree(i);
        }
    }

    public void ToggleDarkMode(bool isDarkMode)
    {
        // Either backdrop may be missing; a null one is skipped.
        if(_backdropDark != null)   
        {
            _backdropDark.SetActive(isDarkMode);
        }
        if (_backdropLight != null)
        {
            _backdropLight.SetActive(!isDarkMode);
        }
    }

}
