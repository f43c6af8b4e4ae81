/*
 * Reads the device media gallery through the native gallery plugin class. It lists buckets, lists
 * the image media ids in a bucket, loads a square image for an id into a texture, and resolves an
 * id to a file URL. The ids returned by the second call are the inputs for the last two calls.
 */
using System.Collections.Generic;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.NativePluginInteraction.ExtensionMethods;
using Connect.NativePluginInteraction.Internal;
using Connect.NativePluginInteraction.Messages;
using Connect.Utilities.ExtensionMethods.Reactive;
using ILogger = Connect.Logging.ILogger;
using UnityEngine;
using UniRx;

namespace Connect.NativePluginInteraction.Plugins
{

    [AndroidClass]
    public class AndroidGalleryPlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.GalleryPlugin";

        public IObservable<AndroidGalleryBucket[]> GetAndroidGalleryBuckets()
        {
            // Copies the protobuf bucket list into an array for callers.
            return CallAsync<AndroidGalleryBuckets>("getAndroidGalleryBuckets").Select(x => x.Buckets.ToArray());
        }

        public IObservable<List<long>> GetImageMediaIdsInBucket(string bucketID)
        {
            // The native reply wraps the ids in an Int64List message, and only its Values list is
            // passed on.
            return CallAsync<Int64List>("getImageMediaIdsInBucket", bucketID).Select(arr => arr.Values);
        }
        
        public ScaledTextureLoader GetSquaredTextureFromMediaId(long imageMediaID)
        {
            return TextureUtils.Wrap((tex, res) =>
                    CallAsync<AndroidImage>("getSquaredImageFromMediaId", imageMediaID, res)
                    .Select(img =>
                    {
                        // The reply is uploaded into the supplied texture without a pixel check.
                        // The texture name embeds the id, so 7 gives "AndroidMedia#7".
                        img.UploadToTexture(tex, string.Format("AndroidMedia#{0}", imageMediaID));
                        return tex;
                    })
                );
        }

        public IObservable<URL> GetFileURLFromMediaId(long mediaID)
        {
            // Takes the path string returned by ExecuteMethod, not a CallAsync reply, and converts
            // it with ToURL.
            return ExecuteMethod<string>("getFilePathFromMediaId", mediaID)
                   .Select(filePath => filePath.ToURL());
        }
    }
}
