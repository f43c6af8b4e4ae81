/*
 * Pairs an empty Roses view model with a view stack named "Roses" that registers one fixed Guid.
 */
using System;
using Connect.GUISupport;
using Connect.Items;

namespace Connect.Globals
{
	public class Roses : ViewModel
	{
		public Roses()
			: base()
		{
		}
	}

	public class RosesViewStack : ItemViewStack
	{
		public RosesViewStack()
			: base("Roses")
		{
			// The factory ignores its item argument, and Start is called only after registration.
			AddItem(new Guid("91f9135c-7141-11e7-8cf7-a6006ad3dba0"), item => new Roses());
			Start();
		}
	}
}
