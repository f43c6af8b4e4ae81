/*
 * Wraps the native contacts plugin class. One call fetches the whole contact list as a protobuf
 * message, and another loads one contact's photo into a texture. Both go through CallAsync on the
 * base class and convert the native reply into Unity-side types.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.NativePluginInteraction.ExtensionMethods;
using Connect.NativePluginInteraction.Internal;
using Connect.NativePluginInteraction.Messages;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using ILogger = Connect.Logging.ILogger;
using UnityEngine;
using UniRx;
using Zenject;

namespace Connect.NativePluginInteraction.Plugins
{
    [AndroidClass]
    public class AndroidContactPlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.ContactsPlugin";

        public IObservable<List<AndroidContact>> GetContactList()
        {
            return CallAsync<AndroidContacts>("getContacts").Select(proto => proto.Contacts);
        }

        public ScaledTextureLoader GetContactPhoto(long contactID)
        {
            // TextureUtils.Wrap supplies the target texture and a resolution value, and that value
            // is passed to the native call together with the contact id.
            return TextureUtils.Wrap((tex, res) =>
                    CallAsync<AndroidImage>("getContactPhoto", contactID, res)
                        .Then(img =>
                        {
                            //this contact has no photo -> signal abort
                            if (img.Pixels == null)
                                return Observable.Empty<Texture2D>();

                            // Pixels are copied into the supplied texture, which is named after
                            // the contact id, so id 42 gives "AndroidContactPhoto#42". The same
                            // texture is then emitted once.
                            img.UploadToTexture(tex, string.Format("AndroidContactPhoto#{0}", contactID));
                            return tex.YieldObservable();
                        })
                );
        }
    }
}
