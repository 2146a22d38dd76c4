/*
 * Shows one save entry's name and progress percentage. On click it hands that name to the menu
 * manager and then switches to the board scene.
 */
using NightfallHD;
using TMPro;
using UnityEngine;

public class LoadSlotScript : MonoBehaviour
{
   public string fileName;

   public int progress;

   public TMP_Text description;
   public TMP_Text title;

   public void SetContent(SaveGameData sg)
   {
      Debug.Log("save " + sg.fileName + " " + sg.progress);
      title.text = sg.fileName;
      fileName = sg.fileName;

      description.text= sg.progress + "%";
   }

   public void OnClick()
   {
      // The save name is handed over before the scene switch is requested.
      StaticInstance<NightfallMenuManager>.Instance.SetSaveName(fileName);
      StaticInstance<NightfallMenuManager>.Instance.GoToBoardScene();
   }
}
