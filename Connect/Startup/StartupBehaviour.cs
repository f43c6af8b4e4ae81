using Connect.UnityBridge;
using UnityEngine;

namespace Connect.Startup
{
	/// <summary>The scene's start object: holds the build configuration and the providers the scene gives it,
	/// and starts the program when the scene awakes.</summary>
	public class StartupBehaviour : MonoBehaviour
	{
		public BuildConfiguration BuildConfiguration;
		public UnityBridgeProviders UnityBridgeProviders;

		/// <summary>
		/// Initialize must come first, because Start relies on the configuration, loggers and
		/// injector registrations it sets up.
		/// </summary>
		void Awake()
		{
			StartupScript.Initialize(new InitializationContext
			{
				BuildConfiguration = BuildConfiguration,
				UnityBridgeProviders = UnityBridgeProviders
			});
			StartupScript.Start();
		}
	}
}
