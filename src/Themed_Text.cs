using TMPro;
using UnityEngine;

/// <summary>
/// Colours the text on its object with the theme's text colour.
/// </summary>
public class Themed_Text : Themed_ComponentBase {
    public override void SetTheme(ThemeSO theme) {
        if (theme == null) return;
        TMP_Text text = GetComponent<TMP_Text>();
        if (text != null) {
            text.color = theme.TextColor1;
        }
    }
}
