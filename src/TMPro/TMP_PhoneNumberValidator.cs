/*
 * Formats typed digits as a parenthesised phone number and rejects non-digits by returning char 0.
 * The loop visits every index up to the current text length, and only the case equal to that
 * length appends. Each visited case also overwrites pos, so the last one decides the caret.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


namespace TMPro
{
	[Serializable]
	public class TMP_PhoneNumberValidator : TMP_InputValidator
	{
		public override char Validate(ref string text, ref int pos, char ch)
		{
			Debug.Log("Trying to validate...");
			// only allow digits
			if (ch < '0' || ch > '9')
				return (char)0;

			int len = text.Length;

			// Example: with text "(12", cases 0 to 2 only set pos, and case 3 appends to give
			// "(123) " with pos 6.
			for (int i = 0; i <= len; ++i)
			{
				switch (i)
				{
					case 0:
						if (i == len)
						{
							text = "(" + ch;
						}
						pos = 2;
						break;
					case 1:
						if (i == len)
						{
							text += ch;
						}
						pos = 2;
						break;
					case 2:
						if (i == len)
						{
							text += ch;
						}
						pos = 3;
						break;
					case 3:
						if (i == len)
						{
							text += ch + ") ";
						}
						pos = 6;
						break;
					case 4:
						if (i == len)
						{
							// Handles text of four characters with no closing bracket, so "(123"
							// becomes "(123) 4".
							text += ") " + ch;
						}
						pos = 7;
						break;
					case 5:
						if (i == len)
						{
							text += " " + ch;
						}
						pos = 7;
						break;
					case 6:
						if (i == len)
						{
							text += ch;
						}
						pos = 7;
						break;
					case 7:
						if (i == len)
						{
							text += ch;
						}
						pos = 8;
						break;
					case 8:
						if (i == len)
						{
							// For "(123) 45" this gives "(123) 456-" with pos 10.
							text += ch + "-";
						}
						pos = 10;
						break;
					case 9:
						if (i == len)
						{
							text += "-" + ch;
						}
						pos = 11;
						break;
					case 10:
						if (i == len)
						{
							text += ch;
						}
						pos = 11;
						break;
					case 11:
						if (i == len)
						{
							text += ch;
						}
						pos = 12;
						break;
					case 12:
						if (i == len)
						{
							text += ch;
						}
						pos = 13;
						break;
					case 13:
						if (i == len)
						{
							text += ch;
						}
						pos = 14;
						break;
				}
			}

			// For text of 14 or more characters no case appends, and pos stays at 14.
			return ch;
		}
	}
}
