/*
 * Unity color helpers: hex strings, rich-text colouring, building colours from 0–255 channels, and
 * lightening or darkening that clamps each channel and keeps alpha.
 */
using UnityEngine;

namespace Connect.GUISupport {
	public static class ColorUtils {
		static byte B(float f) {
			// Truncates rather than rounds, so 0.5 gives 127 and 1.0 gives 255.
			return (byte) (f * 255);
		}

		public static string ToHexString(this Color @this) {
			// Produces #RRGGBBAA, so opaque red gives #FF0000FF.
			return $"#{B(@this.r):X2}{B(@this.g):X2}{B(@this.b):X2}{B(@this.a):X2}";
		}

		public static string Colorized(this string @this, Color color) {
			// Wraps the text in a Unity rich-text colour tag that uses the RGBA hex form.
			return $"<{color.ToHexString()}>{@this}</color>";
		}

		public static Color RGB(int r, int g, int b) {
			return new Color(r / 255f, g / 255f, b / 255f);
		}

		/// <summary>
		/// Each channel gains amount and is capped at 1.
		/// </summary>
		public static Color LightenBy(this Color @this, float amount) {
			return new Color(
				Mathf.Min(@this.r + amount, 1),
				Mathf.Min(@this.g + amount, 1),
				Mathf.Min(@this.b + amount, 1),
				@this.a
				);
		}

		/// <summary>
		/// Each channel loses amount and is floored at 0.
		/// </summary>
		public static Color DarkenBy(this Color @this, float amount) {
			return new Color(
				Mathf.Max(@this.r - amount, 0),
				Mathf.Max(@this.g - amount, 0),
				Mathf.Max(@this.b - amount, 0),
				@this.a
				);
		}
	}
}
