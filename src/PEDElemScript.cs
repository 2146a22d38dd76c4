/*
 * Holds one grid cell's outline, dash line and label, and scrambles the label to new text over 1.5
 * s. A cell that starts with text drops its dashed look.
 */
using EasyButtons;
using NightfallHD;
using Shapes;
using TMPro;
using UnityEngine;

public class PEDElemScript : MonoBehaviour
{
   public Polyline outline;
   public Polyline dash;
   public TMP_Text text;
   public Vector2Int index;
   public bool isDashed;
   
   public void ScrambleText(string to )
   {
      TextScrambler.Scramble(this,text.text,to,1.5f, (result) => {
         text.text = result;
      });
   }
   public void Start()
   {
      if (text.text!="")
      {
         isDashed = false;
         dash.gameObject.SetActive(false);
      }
   }
}
