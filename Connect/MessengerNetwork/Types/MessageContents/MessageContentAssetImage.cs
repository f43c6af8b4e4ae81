/*
 * Message content that refers to an image texture by its ID within an asset bundle type. Its
 * preview text is the translation of "R.Image", whatever the texture is.
 */
using Connect.MessengerNetwork.Interfaces;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Translation;
using JetBrains.Annotations;

namespace Connect.MessengerNetwork.Types.MessageContents
{
    public class MessageContentAssetImage : IMessageContent
    {
        public AssetBundleType AssetBundleType { get; }
        public int TextureId { get; }

        public MessageContentAssetImage(AssetBundleType assetBundleType, int textureId)
        {
            AssetBundleType = assetBundleType;
            TextureId = textureId;
        }

        [Pure]
        public string GetDescription() => Translator.tr("R.Image");
    }
}
