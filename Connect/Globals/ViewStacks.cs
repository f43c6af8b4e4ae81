using Connect.DependencyInjection;
using Connect.Letter;
using Connect.MessengerNotifications;
using Connect.Notebook;
using Connect.Objects.Camera;
using Connect.Objects.Coin;
using Connect.Objects.Dictaphone;
using Connect.Objects.USBStick;
using Connect.Phone;
using Connect.Organizer;
using Connect.Safe;
using Connect.ScreenSpace;
using Connect.VideoGallery;
using Connect.Dice;
using Connect.Clock;
using Connect.Crypto;
using Connect.Games;
using Connect.Pets;
using Connect.WeatherDevice;
using Connect.StickerGallery;

namespace Connect.Globals
{
	/// <summary>
	/// Every stack is resolved once by the static initializer, in declaration order, so reordering
	/// these properties changes the order in which their constructors run. Each getter then returns
	/// that same instance. With no static constructor, the runtime may run this initializer before
	/// the first property access. If any Resolve throws, the class fails with a
	/// TypeInitializationException and stays unusable for the rest of the AppDomain.
	/// </summary>
	public static class ViewStacks
	{
		/// <summary>
		/// Screen space GUI
		/// </summary>
		public static ScreenSpaceViewStack ScreenSpace { get; } = Injector.Resolve<ScreenSpaceViewStack>();

		/// <summary>
		/// The organizer
		/// </summary>
		public static OrganizerViewStack Organizer { get; } = Injector.Resolve<OrganizerViewStack>();

		/// <summary>
		/// Letter
		/// </summary>
		public static Connect.Letter.LetterViewStack Letter { get; } = Injector.Resolve<Connect.Letter.LetterViewStack>();

		/// <summary>
		/// Rubber
		/// </summary>
		public static RubberViewStack Rubber { get; } = Injector.Resolve<RubberViewStack>();

		/// <summary>
		/// Messenger notifications
		/// </summary>
		public static MessengerNotificationsViewStack MessengerNotifications { get; } = Injector.Resolve<MessengerNotificationsViewStack>();

		/// <summary>
		/// Notebook
		/// </summary>
		public static NotebookViewStack Notebook { get; } = Injector.Resolve<NotebookViewStack>();

		/// <summary>
		/// Camera
		/// </summary>
		public static CameraViewStack Camera { get; } = Injector.Resolve<CameraViewStack>();

		/// <summary>
		/// Dice
		/// </summary>
		public static DiceViewStack Dice { get; } = Injector.Resolve<DiceViewStack>();

		/// <summary>
		/// Clock
		/// </summary>
		public static ClockViewStack Clock { get; } = Injector.Resolve<ClockViewStack>();

		/// <summary>
		/// Key ring
		/// </summary>
		public static KeyRingViewStack KeyRing { get; } = Injector.Resolve<KeyRingViewStack>();

		/// <summary>
		/// Phone
		/// </summary>
		public static PhoneViewStack Phone { get; } = Injector.Resolve<PhoneViewStack>();

		/// <summary>
		/// Coin
		/// </summary>
		public static CoinViewStack Coin { get; } = Injector.Resolve<CoinViewStack>();

		/// <summary>
		/// USB Stick
		/// </summary>
		public static USBStickViewStack USBStick { get; } = Injector.Resolve<USBStickViewStack>();

		/// <summary>
		/// Dictaphone
		/// </summary>
		public static DictaphoneViewStack Dictaphone { get; } = Injector.Resolve<DictaphoneViewStack>();

		/// <summary>
		/// Safe
		/// </summary>
		public static SafeViewStack Safe { get; } = Injector.Resolve<SafeViewStack>();

		/// <summary>
		/// Games
		/// </summary>
		public static GamesViewStack Games { get; } = Injector.Resolve<GamesViewStack>();

		/// <summary>
		/// Pets
		/// </summary>
		public static PetsViewStack Pets { get; } = Injector.Resolve<PetsViewStack>();

		/// <summary>
		/// TV
		/// </summary>
		public static Connect.VideoGallery.TVViewStack TV { get; } = Injector.Resolve<Connect.VideoGallery.TVViewStack>();

		/// <summary>
		/// Weather device
		/// </summary>
		public static WeatherDeviceViewStack WeatherDevice { get; } = Injector.Resolve<WeatherDeviceViewStack>();

		/// <summary>
		/// Locket
		/// </summary>
		public static LocketViewStack Locket { get; } = Injector.Resolve<LocketViewStack>();

		/// <summary>
		/// Roses
		/// </summary>
		public static RosesViewStack Roses { get; } = Injector.Resolve<RosesViewStack>();

		/// <summary>
		/// Sticker
		/// </summary>
		public static StickerViewStack Sticker3d { get; } = Injector.Resolve<StickerViewStack>();
	}
}
