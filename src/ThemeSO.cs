/*
 * Theme asset holding the text colour, white unless set otherwise.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ThemeSO", menuName = "My Game/ThemeSO")]
public class ThemeSO : ScriptableObject {
    public Color TextColor1 = Color.white;
}
