/*
 * Groups sprite lookup keys by screen or icon set in nested static classes. Each key is
 * "Sprites.", the nested class name and the constant name joined by dots, matching the constant's
 * own qualified path.
 */
namespace Connect.Common
{
	public static class Sprites
	{
		public static class OptionsScreenIcons
		{
			public const string Warning = "Sprites.OptionsScreenIcons.Warning";
		}

		public static class ContactIcons
		{
			public const string Add = "Sprites.ContactIcons.Add";
			public const string Remove = "Sprites.ContactIcons.Remove";
			public const string AlreadyAdded = "Sprites.ContactIcons.AlreadyAdded";
			public const string Inquiry = "Sprites.ContactIcons.Inquiry";
		}

		public static class MemoIcons
		{
			public const string Checkmark = "Sprites.MemoIcons.Checkmark";
			public const string Logout = "Sprites.MemoIcons.Logout";
			public const string Gears = "Sprites.MemoIcons.Gears";
		}

		public static class MessengerIcons
		{
			public const string FacebookColored = "Sprites.MessengerIcons.FacebookColored";
		}
	}
}
