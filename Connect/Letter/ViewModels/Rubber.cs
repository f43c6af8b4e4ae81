/*
 * View model behind the rubber object. Clicking it loads a memo into the screen-space view stack.
 */
using Zenject;
using UniRx;

using Connect.GUISupport;
using Connect.ScreenSpace;

using Connect.ScreenSpace.ViewModels;
using MultiLineText = Connect.ScreenSpace.ViewModels.Memo.Element.MultiLineText;

using Connect.Translation;
using Connect.Utilities;

namespace Connect.Letter.ViewModels
{
	public class Rubber : ViewModel
	{
		public ReactiveCommand ClickCommand { get; }

		public Rubber (
			ReactiveCommand clickCommand
		)
		{
			ClickCommand = clickCommand;
		}

		internal class Builder
		{
			[Inject] ScreenSpaceViewStack ScreenSpaceViewStack;

			/// <summary>
			/// CreateLoadCommand receives the memo factory method itself rather than an already
			/// built memo.
			/// </summary>
			public Rubber Build ()
			{
				// Show Memo on click
				return new Rubber (
					clickCommand: ScreenSpaceViewStack.CreateLoadCommand (
						createViewModelFunc: NYIMemo
					)
				);
			}

			/// <summary>
			/// A memo with a translated title and one translated description text element. Its
			/// close command clears the whole screen-space stack instead of removing just this
			/// memo.
			/// </summary>
			ScreenSpace.ViewModels.Memo NYIMemo ()
			{
				return new ScreenSpace.ViewModels.Memo (
					title: Translator.tr ("Objects.Rubber.NYIMemo.Title"),
					elements: new object[]
					{
						new MultiLineText
						(
							text: Translator.tr ("Objects.Rubber.NYIMemo.Description")
						)
					},
					closeCommand: Command.Create (ScreenSpaceViewStack.Clear)
				);
			}


		}
	}
	
}
