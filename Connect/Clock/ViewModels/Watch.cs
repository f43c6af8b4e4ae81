/*
 * View model that pairs a time-of-day stream with a skin; the Skins table maps each item
 * definition ID to its skin and decides which watches ClockViewStack registers.
 */
using System;
using System.Collections.Generic;
using UniRx;

using Connect.GUISupport;

namespace Connect.Clock.ViewModels
{
	public class Watch:ViewModel
	{
		public enum SkinType
		{
			Steel,
			Gold
		}

		public static readonly Dictionary<Guid,SkinType> Skins = new Dictionary<Guid, SkinType> ()
		{
			{new Guid("91f91906-7141-11e7-8cf7-a6006ad3dba0"),SkinType.Steel},
			{new Guid("91f919e2-7141-11e7-8cf7-a6006ad3dba0"),SkinType.Gold}
		};
			
		public IObservable<TimeOfDay> TimeOfDay{ get; }
		public SkinType Skin{ get; }

		public Watch (IObservable<TimeOfDay> timeOfDay,SkinType skin)
		{
			TimeOfDay = timeOfDay;
			Skin = skin;
		}	
	}
}
