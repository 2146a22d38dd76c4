/*
 * Reveals child mesh-renderer blocks in order over a fixed span after OnBegin. Setup hides every
 * block, restarts each LuckyMonkeySpriteScript child and stamps a real-time start. Update then
 * activates the blocks that are due for the elapsed time. DoAnim is a coroutine that reveals
 * blocks one by one with WaitForSeconds.
 */
using System.Collections;
using UnityEngine;

public class LuckyMonkeyAnimScript : MonoBehaviour
{


   MeshRenderer[] allBlocks;
   int lastBlock;

   float timestampStart;
   float rate = 2f;

   void Start()
   {
      allBlocks=GetComponentsInChildren<MeshRenderer>(true);
      Debug.Log("called start in lucky monkey!");
   }



   void Update()
   {
      if (lastBlock < allBlocks.Length)
      {
         float current = Time.realtimeSinceStartup;
         float difference = current - timestampStart;

         // Spreads all blocks over rate seconds: with 40 blocks and rate 2 that is 20 per second,
         // so 0.5 s after the start the first 10 are active.
         float blocksPerSecond = allBlocks.Length / rate;
         int numBlocksForTime = (int)(difference * blocksPerSecond);
         // Walks from lastBlock up to the number of blocks due so far; the break stops at the
         // array end once the elapsed time passes rate.
         for (int i = lastBlock; i < numBlocksForTime; i++)
         {
            int index = i;
            if (index >= allBlocks.Length)
            {
               break;
            }

            allBlocks[index].gameObject.SetActive(true);
         }
      }
   }

   public void OnBegin()
   {
      SetupBeforeAnim();
   }

   void SetupBeforeAnim()
   {
      // Refetches only when Start has not filled the array; this lookup skips inactive children,
      // unlike the one in Start.
      if (allBlocks == null || allBlocks.Length == 0)
      {
         allBlocks = GetComponentsInChildren<MeshRenderer>();
      }

      lastBlock = 0;
      timestampStart = Time.realtimeSinceStartup;

      //hide
      LuckyMonkeySpriteScript[] monkeySpriteScripts = GetComponentsInChildren<LuckyMonkeySpriteScript>();
      foreach (LuckyMonkeySpriteScript script in monkeySpriteScripts)
      {
         script.OnBegin();
      }

      foreach (MeshRenderer renderer in allBlocks)
      {
         renderer.gameObject.SetActive(false);
      }
   }

   IEnumerator DoAnim()
   {
      {


         LuckyMonkeySpriteScript[] monkeySpriteScripts = GetComponentsInChildren<LuckyMonkeySpriteScript>();
         foreach (LuckyMonkeySpriteScript script in monkeySpriteScripts)
         {
            script.OnBegin();
         }
      }

      var meshRenderers = GetComponentsInChildren<MeshRenderer>();

      // Sets the delay per block so the whole reveal takes about 1.5 s, e.g. 30 renderers give
      // 0.05 s each.
      float rate = 1.5f / meshRenderers.Length;
      foreach (MeshRenderer r in meshRenderers)
      {
         r.gameObject.SetActive(false);
      }

      foreach (MeshRenderer r in meshRenderers)
      {
         r.gameObject.SetActive(true);

         yield return new WaitForSeconds(rate);
      }
   }
}
