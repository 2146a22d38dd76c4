/*
 * Animates PEDTextWallScript children into view. Walls that pass a random roll are shown one after
 * another, with gaps that shrink from 0.16 s down to a floor of 0.05 s. Each shown wall then
 * flickers once or three times, either by toggling its active state or by halving and restoring
 * its colour alpha. DoAnimCam also glides the camera in from startTEasy's position to where it
 * was, while starting the combined animation.
 */
using System.Collections;
using System.Collections.Generic;
using EasyButtons;
using UnityEngine;

public class PEDAnim : MonoBehaviour
{
   public Transform startT;
   public Transform startTEasy;
   public Camera cam;
   
   [Button]
   public void DoAnimCam()
   {
      var p = cam.transform.localPosition;
      var f = startTEasy.transform.localPosition;
      cam.gameObject.transform.localPosition = f;
      // The tween ends at the position read before the jump, so the camera returns to its starting
      // point over 1.63 s.
      LeanTween.moveLocal( cam.gameObject, p, 1.63f).setEase( LeanTweenType.easeOutCubic ); 
      DoAnimCombined();
      
   }   
   
   [Button]
   public void DoAnimCombined()
   {
      // Every wall gets its own DoAnimation call at once, then the coroutine reveals a random
      // subset.
      DoAnim2();
      StartCoroutine( PEDFadeFlashAnim());
   }
   [Button]
   public void DoAnim()
   {
      StartCoroutine(PEDCoAnim());
   }

   [Button]
   public void DoAnim2()
   {
      var pedTextWallScripts = GetAll();
      foreach (PEDTextWallScript pedTextWallScript in pedTextWallScripts)
      {
         pedTextWallScript.DoAnimation();
      }
 
      
   }
   

   public IEnumerator PEDFadeFlashAnim()
   {
      float rate = 0.16f;
      var walls = GetAll();
      foreach (PEDTextWallScript wall in walls) 
      {
         // About 40% of walls pass this roll; walls that fail it are not activated here.
         if (Random.Range(0f, 1f) > 0.6f)
         {
            yield return new WaitForSeconds(rate);

            // The gap shrinks by 0.03 s per shown wall: 0.16, 0.13, 0.10, 0.07, then 0.05 for the
            // rest.
            rate = Mathf.Max(0.05f, rate - 0.03f);

            Debug.Log("ped anim");
            wall.gameObject.SetActive(true);

 

            bool more = Random.Range(0, 2) == 1;
            // Each flash runs as its own coroutine with a random delay of up to 1.5 s, so the
            // flickers overlap instead of following the reveal order.
            StartCoroutine(PEDWallFadeFlash(wall, more, Random.Range(.01f, 1.5f)));
         }
      }
   }
   public IEnumerator PEDCoAnim()
   {
      float rate = 0.16f;
      var walls = GetAll();
      foreach (PEDTextWallScript wall in walls) 
      {
          // About 30% of walls pass this roll, fewer than in PEDFadeFlashAnim.
          if (Random.Range(0f, 1f) > 0.7f)
         {
            yield return new WaitForSeconds(rate);
            
            rate = Mathf.Max(0.05f, rate - 0.03f);

            Debug.Log("ped anim");
            wall.gameObject.SetActive(true);
            
            
            bool more = Random.Range(0, 2) == 1;
            StartCoroutine(PEDWallFlash( wall.gameObject, more));
         }
      }
   }

   public IEnumerator PEDWallFadeFlash(PEDTextWallScript wall, bool more, float delay)
   {
     
      yield return new WaitForSeconds(delay);
      // The colour is read after the delay, so any change made before then is taken as the full
      // value.
      Color colorFull = wall.GetColor();
      Color colorHalf = colorFull;
      colorHalf.a *= 0.5f;

 
      yield return new WaitForSeconds(0.09f);
      wall.SetColor( colorHalf);
      yield return new WaitForSeconds(0.08f);
      wall.SetColor(colorFull);

      if (more)
      {
         yield return new WaitForSeconds(0.5f);
         wall.SetColor(colorHalf);
         yield return new WaitForSeconds(0.07f);
         wall.SetColor(colorFull);

         yield return new WaitForSeconds(0.09f);
         wall.SetColor(colorHalf);
         yield return new WaitForSeconds(0.08f);
         wall.SetColor(colorFull);

      }
   }
   /// <summary>
   /// Flickers by deactivation: off after 0.09 s and back on 0.08 s later; with more, two further
   /// off/on pulses follow a 0.5 s pause.
   /// </summary>
   public IEnumerator PEDWallFlash(GameObject go, bool more)
   {
      bool state=true;
      yield return new WaitForSeconds(0.09f);
      go.SetActive(!state);
      yield return new WaitForSeconds(0.08f);
      go.SetActive(state);
      
      if (more)
      {
         yield return new WaitForSeconds(0.5f);
         go.SetActive(!state);
         yield return new WaitForSeconds(0.07f);
         go.SetActive(state);

         yield return new WaitForSeconds(0.09f);
         go.SetActive(!state);
         yield return new WaitForSeconds(0.08f);
         go.SetActive(state);

      }
   }
   
   PEDTextWallScript[] GetAll()
   {
      return GetComponentsInChildren<PEDTextWallScript>(true);
   }
}
