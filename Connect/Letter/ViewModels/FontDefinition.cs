using UnityEngine;

namespace Connect.Letter.ViewModels
{
	/// <summary>A chat theme style: the font family, relative size and colour a text is shown in.</summary>
	public class FontDefinition
	{
		public string FontFamily { get; set; }
		/// <summary>
		/// Both chat styles and the system style use 1.
		/// </summary>
		public float FontSize { get; set; }
		public Color Color { get; set; }
	}
}
