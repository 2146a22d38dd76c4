using UnityEngine;

/// <summary>
/// Applies a theme to every Themed_ComponentBase found on this object and its children by calling
/// SetTheme on each.
/// </summary>
public class Themed_Prefab : MonoBehaviour {

	public void ApplyTheme (ThemeSO theme) 
	{
		Themed_ComponentBase[] allComponents = GetComponentsInChildren<Themed_ComponentBase>();

		foreach (Themed_ComponentBase component in allComponents)
		{
			component.SetTheme(theme);
		}
		
	}
}
