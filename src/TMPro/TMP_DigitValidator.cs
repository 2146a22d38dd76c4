/*
 * Accepts digits only, appending each one and moving the caret one place; anything else returns
 * char 0.
 */
using System;
using UnityEngine.Events;


namespace TMPro
{
	[Serializable]
	public class TMP_DigitValidator : TMP_InputValidator
	{
		public override char Validate(ref string text, ref int pos, char ch)
		{
			if (ch >= '0' && ch <= '9')
			{
				text += ch;
				pos += 1;
				return ch;
			}
			
			return (char)0;
		}
	}
}
