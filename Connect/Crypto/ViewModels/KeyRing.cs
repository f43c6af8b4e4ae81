/*
 * View model for the key ring. Its Builder wires ClickCommand to load a translated memo onto the
 * screen-space view stack, and the memo's button clears that stack.
 */
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.Utilities;
using UniRx;
using Zenject;
using static Connect.Translation.Translator;

namespace Connect.Crypto.ViewModels
{
	public class KeyRing : GUISupport.ViewModel
	{
		public ReactiveCommand		ClickCommand	{ get; }

		public KeyRing(ReactiveCommand clickCommand)
		{
			ClickCommand	= clickCommand;
		}

		internal class Builder
		{
			[Inject]
			private ScreenSpaceViewStack	ScreenSpaceViewStack;

			public KeyRing Build()
			{
				return new KeyRing(
					ScreenSpaceViewStack.CreateLoadCommand(NYIMemo)
					);
			}

			private Memo NYIMemo()
			{
				return new Memo(
					Translation.Translator.tr("Objects.KeyRing.NYIMemo.Title"), new object[] {
						new Memo.Element.MultiLineText(Translation.Translator.tr("Objects.KeyRing.NYIMemo.Description"))
					}, Command.Create(ScreenSpaceViewStack.Clear));
			}
		}
	}
}
