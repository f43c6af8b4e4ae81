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
	public class OptionalModuleLoadingQueryFormEelemnts
	{ 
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
	
	
	public class OptionalModuleLoadingQuery : ViewModel
	{
		[Obsolete("UserAuthorization IWaitContext.OnOptionalModuleQueryCompleted instead")]
		static readonly private Subject<Unit> yieldable = new Subject<Unit>();
		[Obsolete("UserAuthorization IWaitContext.OnOptionalModuleQueryCompleted instead")]
		public static IObservable<Unit> Yieldable => yieldable;
		
		
		public IObservable<Texture2D> BackgroundTexture { get; }
		public OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement YesButton { get; }
		public OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement NoButton { get; }
		public String DescriptionLocalizedText { get; }
		
		public OptionalModuleLoadingQuery( IObservable<Texture2D> backgrounTexture,  OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement yesButton,  OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement noButton, String descriptionLocalizedText)
		{
			BackgroundTexture = backgrounTexture;
			YesButton = yesButton;
			NoButton = noButton;
			DescriptionLocalizedText = descriptionLocalizedText;
		}


		public class Builder
		{
			[Inject]
			private AppSettings AppSettings = Injector.Resolve<AppSettings>();
			[Inject]
			private IWaitingContext WaitContext = Injector.Resolve<IWaitingContext>();


			public OptionalModuleLoadingQuery BuildMediaLoadingQueryVM(bool enabled, Action onDecisionMade)
			{		

			
			
				Trigger trigger = new  Trigger();
				trigger.Subscribe(_ => onDecisionMade());
				
				if (enabled == false)
				{
					Observable.NextFrame().Subscribe( _ => trigger.Execute());
					return null;
				}
				else
				{
					if (AppSettings.RecommendedEnableLoadLevelMedia.Value == LoadLevelLoadType.noDownload )
					{
						var backgrounTexture = OptionalModuleNotLoadingInfoBackground.Texture;
						var yesButton = (new OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement(
							Translator.tr("Startup.OptionalModuleLoadingQuery.Ok"), 
							Command.Create(() =>
							{
								AppSettings.LoadLevelMedia.Value = LoadLevelLoadType.noDownload;
								trigger.Execute();
							}))
						);
						
						var noButton = (new OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement(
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
							backgrounTexture,
							yesButton: yesButton,
							noButton:  noButton,
							descriptionLocalisedText
						);
					}
					else
					{				
						var backgrounTexture = MediaLoadingQueryBackground.Texture;
						var yesButton = (new OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement(
							Translator.tr("Startup.OptionalModuleLoadingQuery.YesButton"), 
							Command.Create(() =>
							{
								AppSettings.LoadLevelMedia.Value = LoadLevelLoadType.loadOnWLAN;
								trigger.Execute();
							}))
						);
						
						var noButton = (new OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement(
							Translator.tr("Startup.OptionalModuleLoadingQuery.NoButton"), 
							Command.Create(() =>
							{
								AppSettings.LoadLevelMedia.Value = LoadLevelLoadType.noDownload;
								trigger.Execute();
							}))
						);
						var descriptionLocalisedText = Translator.tr("Startup.OptionalModuleLoadingQuery.MediaDescription");

						return new OptionalModuleLoadingQuery(
							backgrounTexture,
							yesButton: yesButton,
							noButton:  noButton,
							descriptionLocalisedText
						);
					}
				}
			}
			
			public OptionalModuleLoadingQuery BuildHomeLoadingQueryVM(bool enabled, Action onDecisionMade)
			{
				WaitContext.OnOptionalModuleQueryCompleted.Subscribe(_ => { }, () => onDecisionMade());
					
				if (enabled == false || AppSettings.RecommendedEnableLoadLevelHome.Value == LoadLevelLoadType.noDownload )
				{
					Observable.NextFrame().Subscribe( _ => WaitContext.OnOptionalModuleQueryCompleted.OnCompleted());

					return null;
				}
				else
				{	
					var backgrounTexture = HomeLoadingQueryBackground.Texture;
					var yesButton = (new OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement(
						Translator.tr("Startup.OptionalModuleLoadingQuery.YesButton"), 
						Command.Create (() =>
						{
							AppSettings.LoadLevelHome.Value = LoadLevelLoadType.loadOnWLAN;
							WaitContext.OnOptionalModuleQueryCompleted.OnCompleted();							
						}))
						);
					
					var noButton = (new OptionalModuleLoadingQueryFormEelemnts.ButtonFormElement(
						Translator.tr("Startup.OptionalModuleLoadingQuery.NoButton"), 
						Command.Create(() =>
						{
							AppSettings.LoadLevelHome.Value = LoadLevelLoadType.noDownload;
							WaitContext.OnOptionalModuleQueryCompleted.OnCompleted();
						}))
					);
					var descriptionLocalisedText  = Translator.tr("Startup.OptionalModuleLoadingQuery.HomeDescription");

					return new OptionalModuleLoadingQuery(
						backgrounTexture,
						yesButton: yesButton,
						noButton:  noButton,
						descriptionLocalisedText
					);
				}
			}

		}
	}
}
