/*
 * Builds sticker message contents, either from a ready manifestation or from a received sticker
 * payload. A sticker with a 3D asset gets a click command that pushes it onto the sticker view
 * stack. A 2D-only sticker gets a disabled command.
 */
using Connect.AssetLoader;
using Connect.MessengerNetwork.Interfaces;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.StickerGallery;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Connect.MessageContents
{
	/// <summary>
	/// Creates IMessageContent with a Sticker
	/// </summary>
	public class MessageContentSticker : IMessageContent
	{
		public readonly StickerManifestation Manifestation;
		public readonly ReactiveCommand ClickCommand;


		public string GetDescription()
		{
			return "Sticker";
		}

		public MessageContentSticker(StickerManifestation manifestation, ReactiveCommand clickCommand)
		{
			Manifestation = manifestation;
			ClickCommand = clickCommand;
		}

		internal class Builder
		{
			[Inject] private StickerViewStack StickerViewStack = null;

			public MessageContentSticker Build(StickerManifestation manifestation)
			{
				return new MessageContentSticker(manifestation, GetClickCommand(manifestation));
			}

			public MessageContentSticker Build(ChatMessagePayloadSticker sticker)
			{
				// Only the 3D context decides the case. An empty or null context yields a 2D-only
				// manifestation. Otherwise both the 2D and 3D URIs are used, whatever the 3D path
				// holds.
				var manifestation = sticker.AssetContext3D.IsNullOrEmpty()
				                    ? new StickerManifestation(new AssetUri(sticker.AssetContext2D, sticker.AssetPath2D))
				                    : new StickerManifestation(new AssetUri(sticker.AssetContext2D, sticker.AssetPath2D),
				                                               new AssetUri(sticker.AssetContext3D, sticker.AssetPath3D));

				return Build(manifestation);
			}

			private ReactiveCommand GetClickCommand(StickerManifestation manifestation)
			{
				// Without a 3D asset there is nothing to push onto the view stack, so the command
				// is created disabled.
				if(!manifestation.ThreeDim.HasValue) return Command.CreateDisabled();

				// The lambda captures the manifestation, so each click pushes the same sticker and
				// its 3D URI.
				return Command.Create(
					() => StickerViewStack.Push(manifestation, manifestation.ThreeDim.Value)
				);
			}
		}
	}
}
