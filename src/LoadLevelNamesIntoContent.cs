/*
 * Fills a child TMP dropdown with level names from the LevelReader singleton, stripping ".json"
 * from each. A changed selection sends the name to the in-game editor, and the load button sends
 * it to LevelReader. Both handlers read the name from the dropdown's current value, not from the
 * index argument.
 */
using System.Collections.Generic;
using EasyButtons;
using TMPro;
using UnityEngine;

public class LoadLevelNamesIntoContent : MonoBehaviour
{
   [SerializeField]
   GameObject prefab;

   [SerializeField]
   GameObject parentCanvas;


   void Start()
   {
      GetContent();
   }

   [Button]
   public void GetContent()
   {
      TMP_Dropdown dropdown = GetComponentInChildren<TMP_Dropdown>(true);
      if (dropdown == null)
      {
         Debug.LogWarning("dropdown not found");
         return;
      }

      // Called before GetAllLevelAssets, whose list fills the options.
      StaticInstance<LevelReader>.Instance.GetAllFilenames();
      List<string> fileList = StaticInstance<LevelReader>.Instance.GetAllLevelAssets();
      // Options are replaced with a fresh list on each call, so calling GetContent again does not
      // add duplicate entries.
      dropdown.options = new List<TMP_Dropdown.OptionData>();
      foreach (string fileName in fileList)
      {
         dropdown.options.Add(new TMP_Dropdown.OptionData(fileName.Replace(".json","")));
      }
   }


   public void OnChangeLevelSelected(int index)
   {
      // Enables the first Button found among the children once a level has been picked.
      GetComponentInChildren<UnityEngine.UI.Button>().interactable = true;
      TMP_Dropdown dropdown = GetComponentInChildren<TMP_Dropdown>();
      string newLevelName = dropdown.options[dropdown.value].text;
      StaticInstance<InGameEditor>.Instance.OnLevelLoaded(newLevelName);
   }

   public void OnClickLoadButton()
   {
      TMP_Dropdown dropdown = GetComponentInChildren<TMP_Dropdown>();
      string newLevelName = dropdown.options[dropdown.value].text;
      StaticInstance<LevelReader>.Instance.LoadLevelFromTextAssetPath(newLevelName);
   }

}
