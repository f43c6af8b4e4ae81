/*
 * Holds the safe's fixed answers: a numpad code check and a wheel combination.
 */
using System;
using UniRx;

namespace Connect.Safe.Internal
{
	class SafeSystem
	{
		public Nullable<bool> IsValidNumPadCode(string code)
		{
			// Returns null while fewer than five characters are typed, so callers can keep
			// collecting digits.
			if (code.Length < 5) return null;
			return code == "12345";
		}

		public int[] WheelCombination = new[] { 3, 6, 2 };
	}
}
