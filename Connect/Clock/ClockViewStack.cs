/*
 * Registers one Watch per entry in Watch.Skins under the "Clock" stack, each fed unscaled real
 * time, then starts the stack.
 */
using UniRx;
using Connect.Items;
using Connect.Utilities.ExtensionMethods;
using Connect.Clock.ViewModels;

namespace Connect.Clock
{
	public class ClockViewStack:ItemViewStack
	{
		public ClockViewStack() : base("Clock")
		{
			Watch.Skins.ForEach((itemDefID,skin)=>{
				AddItem(itemDefID,(item)=> new Watch(TimeOfDay.Current,skin));
			});
			Start();
		}
	}
}
