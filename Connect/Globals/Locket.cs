/*
 * Pairs an empty Locket view model with a view stack named "Locket" that registers one fixed Guid.
 */
using System;
using Connect.GUISupport;
using Connect.Items;

namespace Connect.Globals
{
	public class Locket : ViewModel
	{
		public Locket()
			: base()
		{
		}
	}

	public class LocketViewStack : ItemViewStack
	{
		public LocketViewStack()
			: base("Locket")
		{
			// The factory ignores its item argument and builds a new Locket on each call.
			AddItem(new Guid("91f9180c-7141-11e7-8cf7-a6006ad3dba0"), item => new Locket());

			Start();
		}
	}
}
