/*
 * Static helpers that turn race values into display text: ordinal positions, timer strings and
 * random letter strings.
 */
using UnityEngine;

public static class GI_StringUtility {
	
	private static string _chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	
	/// <summary>
	/// Takes a two-letter slice of "thstndrd" at lastDigit*2; 11-13 and digits above 3 use "th". 22
	/// gives "22nd" and 112 gives "112th".
	/// </summary>
	public static string FormatPosition (int num) {
		int lastTwoDigits = Mathf.Abs (num % 100);
		int lastDigit = lastTwoDigits % 10;
		return num.ToString () + "thstndrd".Substring((lastTwoDigits > 10 && lastTwoDigits < 14 || lastDigit > 3) ? 0 : lastDigit*2,2);
	}
	
	/// <summary>
	/// 75.25 gives "01:15:250".
	/// </summary>
	public static string FormatTime (float time){
		int intTime = (int)time;
		int minutes = intTime / 60;
		int seconds = intTime % 60;
		int milliseconds = (int)(time * 1000.0f);
		milliseconds = milliseconds % 1000;
		return string.Format ("{0:00}:{1:00}:{2:000}", minutes, seconds, milliseconds);
	}
	
	public static string RandomString (int size) {
		char[] letters = new char[size];
		for(int i = 0; i < size; i++) {
			letters [i] = _chars[Random.Range (0, _chars.Length)];
		}
		return new string (letters);
	}
}
