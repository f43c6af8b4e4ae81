/*
 * Builds the view model for the startup question of whether to download optional modules, for
 * media or for home. A Builder method picks the texture, button labels and description, and each
 * button writes the user's choice into AppSettings before signalling that the decision is made.
 * When no query is needed the builder returns null and still signals one frame later, so callers
 * get their callback either way.
 */
using System;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.Persistence.Entities;
using Connect.Settings;
using Connect.Translation;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Types;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Startup.ViewModels
{
	public class OptionalModuleLoadingQueryFormElements
	{ 
		/// <summary>
		/// Pairs a button's label with the command it runs.
		/// </summary>
		public class ButtonFormElement 
		{
			public String Text { get; }
			public ReactiveCommand Button { get; }

			public ButtonFormElement( String text, ReactiveCommand button)
			{
				Text = text;
				Button = button;
			}
		}
	}
	
	
	/// <summary>
	/// Immutable data for the query view: background, two buttons and the description text.
	/// </summary>
	public class OptionalModuleLoadingQuery : ViewModel
	{
		[Obsolete("Use IWaitingContext.OnOptionalModuleQueryCompleted instead")]
		static readonly private Subject<Unit> yieldable = new Subject<Unit>();
		[Obsolete("Use IWaitingContext.OnOptionalModuleQueryCompleted instead")]
		public static IObservable<Unit> Yieldable => yieldable;
		
		
		public IObservable<Texture2D> BackgroundTexture { get; }
		public OptionalModuleLoadingQueryFormElements.ButtonFormElement YesButton { get; }
		public OptionalModuleLoadingQueryFormElements.ButtonFormElement NoButton { get; }
		public String DescriptionLocalizedText { get; }
		
		public OptionalModuleLoadingQuery( IObservable<Texture2D> backgroundTexture,  OptionalModuleLoadingQueryFormElements.ButtonFormElement yesButton,  OptionalModuleLoadingQueryFormElements.ButtonFormElement noButton, String descriptionLocalizedText)
		{
			BackgroundTexture = backgroundTexture;
			YesButton = yesButton;
			NoButton = noButton;
			DescriptionLocalizedText = descriptionLocalizedText;
		}


		public class Builder
		{
			/// <summary>
			/// Both fields are initialized from Injector when a Builder is constructed.
			/// </summary>
			[Inject]
			private AppSettings AppSettings = Injector.Resolve<AppSettings>();
			[Inject]
			private IWaitingContext WaitContext = Injector.Resolve<IWaitingContext>();


			/// <summary>
			/// Button presses and the disabled case all end in trigger.Execute, which calls
			/// onDecisionMade.
			/// </summary>
			public OptionalModuleLoadingQuery BuildMediaLoadingQueryVM(bool enabled, Action onDecisionMade)
			{		

			
			
				Trigger trigger = new  Trigger();
				trigger.Subscribe(_ => onDecisionMade());
				
				// Returns null with no setting changed; the callback fires on the next frame,
				// after the caller has received null.
				if (enabled == false)
				{
					Observable.NextFrame().Subscribe( _ => trigger.Execute());
					return null;
				}
				else
				{
					// When no download is recommended the user only sees an information screen:
					// both buttons are labelled Ok, the first stores noDownload, and the second
					// only fires the trigger.
					if (AppSettings.RecommendedEnableLoadLevelMedia.Value == LoadLevelLoadType.noDownload )
					{
						var backgroundTexture = OptionalModuleNotLoadingInfoBackground.Texture;
						var yesButton = (new OptionalModuleLoadingQueryFormElements.ButtonFormElement(
							Translator.tr("Startup.OptionalModuleLoadingQuery.Ok"), 
							Command.Create(() =>
							{
								AppSettings.LoadLevelMedia.Value = LoadLevelLoadType.noDownload;
								trigger.Execute();
							}))
						);
						
						var noButton = (new OptionalModuleLoadingQueryFormElements.ButtonFormElement(
							Translator.tr("Startup.OptionalModuleLoadingQuery.Ok"), 
							Command.Create(
								false,
								() =>
								{
									trigger.Execute();
								})
						));
						var descriptionLocalisedText = Translator.tr("Startup.OptionalModuleLoadingQuery.OptionalModulesNotLoadedDescription");

						return new OptionalModuleLoadingQuery(
							backgroundTexture,
							yesButton: yesButton,
							noButton:  noButton,
							descriptionLocalisedText
						);
					}
					else
					{				
						// Otherwise yes stores loadOnWLAN and no stores noDownload before firing
						// the trigger.
						var backgroundTexture = MediaLoadingQueryBackground.Texture;
						var yesButton = (new OptionalModuleLoadingQueryFormElements.ButtonFormElement(
							Translator.tr("Startup.OptionalModuleLoadingQuery.YesButton"), 
							Command.Create(() =>
							{
								AppSettings.LoadLevelMedia.Value = LoadLevelLoadType.loadOnWLAN;
								trigger.Execute();
							}))
						);
						
						var noButton = (new OptionalModuleLoadingQueryFormElements.ButtonFormElement(
							Translator.tr("Startup.OptionalModuleLoadingQuery.NoButton"), 
							Command.Create(() =>
							{
								AppSettings.LoadLevelMedia.Value = LoadLevelLoadType.noDownload;
								trigger.Execute();
							}))
						);
						var descriptionLocalisedText = Translator.tr("Startup.OptionalModuleLoadingQuery.MediaDescription");

						return new OptionalModuleLoadingQuery(
							backgroundTexture,
							yesButton: yesButton,
							noButton:  noButton,
							descriptionLocalisedText
						);
					}
				}
			}
			
			/// <summary>
			/// Unlike the media variant, completion goes through the shared WaitContext subject,
			/// and onDecisionMade runs on its OnCompleted, not on any value. With the Subject used
			/// by WaitingContext, once it has completed a new Subscribe completes at once, so
			/// calling this again invokes the callback immediately.
			/// </summary>
			public OptionalModuleLoadingQuery BuildHomeLoadingQueryVM(bool enabled, Action onDecisionMade)
			{
				WaitContext.OnOptionalModuleQueryCompleted.Subscribe(_ => { }, () => onDecisionMade());
					
				// Skipped both when disabled and when no download is recommended; LoadLevelHome is
				// left unchanged and completion is sent on the next frame.
				if (enabled == false || AppSettings.RecommendedEnableLoadLevelHome.Value == LoadLevelLoadType.noDownload )
				{
					Observable.NextFrame().Subscribe( _ => WaitContext.OnOptionalModuleQueryCompleted.OnCompleted());

					return null;
				}
				else
				{	
					// Yes stores loadOnWLAN, no stores noDownload, and each then completes the
					// shared subject.
					var backgroundTexture = HomeLoadingQueryBackground.Texture;
					var yesButton = (new OptionalModuleLoadingQueryFormElements.ButtonFormElement(
						Translator.tr("Startup.OptionalModuleLoadingQuery.YesButton"), 
						Command.Create (() =>
						{
							AppSettings.LoadLevelHome.Value = LoadLevelLoadType.loadOnWLAN;
							WaitContext.OnOptionalModuleQueryCompleted.OnCompleted();							
						}))
						);
					
					var noButton = (new OptionalModuleLoadingQueryFormElements.ButtonFormElement(
						Translator.tr("Startup.OptionalModuleLoadingQuery.NoButton"), 
						Command.Create(() =>
						{
							AppSettings.LoadLevelHome.Value = LoadLevelLoadType.noDownload;
							WaitContext.OnOptionalModuleQueryCompleted.OnCompleted();
						}))
					);
					var descriptionLocalisedText  = Translator.tr("Startup.OptionalModuleLoadingQuery.HomeDescription");

					return new OptionalModuleLoadingQuery(
						backgroundTexture,
						yesButton: yesButton,
						noButton:  noButton,
						descriptionLocalisedText
					);
				}
			}

		}
	}
}
