/*
 * Loads an AndroidImage's raw pixels into a Unity texture, names it after the content URI and
 * uploads it.
 */
using Connect.NativePluginInteraction.Messages;
using UnityEngine;

namespace Connect.NativePluginInteraction.ExtensionMethods
{
  public static class AndroidImageExtensions
  {
    public static void UploadToTexture(this AndroidImage androidImage, Texture2D tex, string contentURI)
    {
      tex.LoadRawTextureData(androidImage.Pixels);
      tex.name = contentURI;
      tex.Apply();
    }
  }
}
