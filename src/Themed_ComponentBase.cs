/*
 * Base for components that restyle themselves from a given ThemeSO.
 */
using UnityEngine;

public abstract class Themed_ComponentBase : MonoBehaviour {
    public abstract void SetTheme(ThemeSO theme);
}
