using System;
using UnityEngine;

namespace Connect.GUISupport
{
	/// <summary>Loads a texture scaled to the given resolution.</summary>
	public delegate IObservable<Texture2D> ScaledTextureLoader(int resolution);
}
