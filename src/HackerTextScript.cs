using System;
using System.Text;
using EasyButtons;
using TMPro;
using UnityEngine;

public class HackerTextScript : MonoBehaviour
{
   [SerializeField]
   private TMP_Text _text;

   private StringBuilder _s;


   // Start is called before the first frame update
   void Start()
   {
      _s = new StringBuilder("text",50);
      _text.text = _s.ToString();
      // Appends one character per second with no cap, so the text keeps growing for the object's
      // lifetime.
      InvokeRepeating("Repeater", 1f,1f);
   }

   [Button]
   void Repeater()
   {
      _s.Append(GetRandomChar());
      _text.text = _s.ToString();
   }


   char GetRandomChar()
   {
      // Random.Range with ints excludes the upper bound, so this yields 'a' through 'z'.
      char c = (char)('a' + UnityEngine.Random.Range(0, 26));
      return c;
   }
}
