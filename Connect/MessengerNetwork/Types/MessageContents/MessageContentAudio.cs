/*
 * Message content for an audio file, identified by a GUID and a URL. Its preview text is always
 * the translation of "R.Audio", whichever file it holds.
 */
using System;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.Translation;
using JetBrains.Annotations;

namespace Connect.MessengerNetwork.Types.MessageContents
{
    public class MessageContentAudio : IMessageContent
    {
        public Guid FileID { get; }
        public URL FileURL { get; }

        public MessageContentAudio(Guid fileID, URL fileURL)
        {
            FileID = fileID;
            FileURL = fileURL;
        }

        [Pure]
        public string GetDescription() => Translator.tr("R.Audio");
    }
}
