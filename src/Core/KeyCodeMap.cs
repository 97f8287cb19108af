/*
 * Translates Unity key codes and GUI key events into integer key values from a fixed table built
 * in the static constructor, returning 0 for anything unmapped.
 */
using System.Collections;
using UnityEngine;
namespace Core
{
	public class KeyCodeMap
	{
		static KeyCodeMap()
		{
			KeyCodeMap.keyValues = new Hashtable();
			// Letters map to their lowercase ASCII codes, and digits, space, period and at map to
			// their ASCII codes. Arrows, function keys, backspace and return map to negative
			// values.
			KeyCodeMap.keyValues.Add(KeyCode.A, 97);
			KeyCodeMap.keyValues.Add(KeyCode.B, 98);
			KeyCodeMap.keyValues.Add(KeyCode.C, 99);
			KeyCodeMap.keyValues.Add(KeyCode.D, 100);
			KeyCodeMap.keyValues.Add(KeyCode.E, 101);
			KeyCodeMap.keyValues.Add(KeyCode.F, 102);
			KeyCodeMap.keyValues.Add(KeyCode.G, 103);
			KeyCodeMap.keyValues.Add(KeyCode.H, 104);
			KeyCodeMap.keyValues.Add(KeyCode.I, 105);
			KeyCodeMap.keyValues.Add(KeyCode.J, 106);
			KeyCodeMap.keyValues.Add(KeyCode.K, 107);
			KeyCodeMap.keyValues.Add(KeyCode.L, 108);
			KeyCodeMap.keyValues.Add(KeyCode.M, 109);
			KeyCodeMap.keyValues.Add(KeyCode.N, 110);
			KeyCodeMap.keyValues.Add(KeyCode.O, 111);
			KeyCodeMap.keyValues.Add(KeyCode.P, 112);
			KeyCodeMap.keyValues.Add(KeyCode.Q, 113);
			KeyCodeMap.keyValues.Add(KeyCode.R, 114);
			KeyCodeMap.keyValues.Add(KeyCode.S, 115);
			KeyCodeMap.keyValues.Add(KeyCode.T, 116);
			KeyCodeMap.keyValues.Add(KeyCode.U, 117);
			KeyCodeMap.keyValues.Add(KeyCode.V, 118);
			KeyCodeMap.keyValues.Add(KeyCode.W, 119);
			KeyCodeMap.keyValues.Add(KeyCode.X, 120);
			KeyCodeMap.keyValues.Add(KeyCode.Y, 121);
			KeyCodeMap.keyValues.Add(KeyCode.Z, 122);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha0, 48);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha1, 49);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha2, 50);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha3, 51);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha4, 52);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha5, 53);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha6, 54);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha7, 55);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha8, 56);
			KeyCodeMap.keyValues.Add(KeyCode.Alpha9, 57);
			KeyCodeMap.keyValues.Add(KeyCode.Space, 32);
			KeyCodeMap.keyValues.Add(KeyCode.F1, -21);
			KeyCodeMap.keyValues.Add(KeyCode.F2, -22);
			KeyCodeMap.keyValues.Add(KeyCode.UpArrow, -1);
			KeyCodeMap.keyValues.Add(KeyCode.DownArrow, -2);
			KeyCodeMap.keyValues.Add(KeyCode.LeftArrow, -3);
			KeyCodeMap.keyValues.Add(KeyCode.RightArrow, -4);
			KeyCodeMap.keyValues.Add(KeyCode.Backspace, -8);
			KeyCodeMap.keyValues.Add(KeyCode.Return, -5);
			KeyCodeMap.keyValues.Add(KeyCode.Period, 46);
			KeyCodeMap.keyValues.Add(KeyCode.At, 64);
		}
		public static int ToKeyValue(KeyCode key)
		{
			object obj = KeyCodeMap.keyValues[key];
			if (obj == null)
			{
				return 0;
			}
			return (int)obj;
		}
		/// <summary>
		/// A typed key can arrive as one event with a key code and another with KeyCode.None and
		/// only a character. After a mapped key, skipNextCharacter suppresses that character event
		/// so the key is not counted twice. Pressing A: the first event returns 97 and sets the
		/// flag, and the second ('a', KeyCode.None) returns 0 and clears it.
		/// </summary>
		public static int ToKeyValue(Event keyEvent)
		{
			int result = 0;
			if (keyEvent.keyCode == KeyCode.None)
			{
				if (!KeyCodeMap.skipNextCharacter)
				{
					result = (int)keyEvent.character;
				}
				KeyCodeMap.skipNextCharacter = false;
			}
			else
			{
				object obj = KeyCodeMap.keyValues[keyEvent.keyCode];
				if (obj == null)
				{
					result = 0;
				}
				else
				{
					result = (int)obj;
					// Backspace leaves the flag clear, and an unmapped key code returns 0 without
					// setting it, so the character event after either one passes through.
					if (keyEvent.keyCode != KeyCode.Backspace)
					{
						KeyCodeMap.skipNextCharacter = true;
					}
				}
			}
			return result;
		}
		private static Hashtable keyValues;
		private static bool skipNextCharacter;
	}
}
