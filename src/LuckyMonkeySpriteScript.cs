/*
 * Makes a sprite hop and turn at random intervals. OnBegin puts it back at its starting local
 * position and sets a first trigger almost at once. After that, Update fires every 2 to 4 seconds
 * of real time, tweening a quick rise and a bouncing fall and toggling its Y rotation between 0
 * and 90 degrees.
 */
using UnityEngine;

public class LuckyMonkeySpriteScript : MonoBehaviour
{
   public bool doJump = true;

   float _timeStamp;
   Vector3 _initPosition;
   float _rate = 3f;

   void Awake()
   {
      _initPosition = gameObject.transform.localPosition;
   }

   public void OnBegin()
   {
      _rate = Random.Range(0, 0.01f);
      _timeStamp = Time.realtimeSinceStartup;
      gameObject.transform.localPosition = _initPosition;
   }


   void Update()
   {
      if (Time.realtimeSinceStartup - _timeStamp >= _rate)
      {
         // Advances the stamp by the interval rather than to the current time, so each wait counts
         // from the previous trigger's scheduled time.
         _timeStamp += _rate;
         if (doJump)
         {
            Vector3 localTarget = gameObject.transform.position;
            Vector3 worldTarget = localTarget + gameObject.transform.TransformVector(new Vector3(0, 1.5f, 0));
            var seq = LeanTween.sequence();
            seq.append(LeanTween.move( gameObject, worldTarget, 0.1f).setEase( LeanTweenType.easeOutCubic ));
            seq.append(LeanTween.move( gameObject, localTarget, 1f).setEase( LeanTweenType.easeOutBounce ));
         }


         if (gameObject.transform.localEulerAngles.y==0)
         {
            gameObject.transform.localEulerAngles =new Vector3(0,90,0);
         }else
         {
            gameObject.transform.localEulerAngles =new Vector3(0,0,0);
         }

         _rate = Random.Range(2f, 4f);
      }
   }
}
