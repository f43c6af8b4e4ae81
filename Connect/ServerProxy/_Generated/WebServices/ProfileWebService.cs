/*
 * Client calls that update a profile photo and a nickname. Each serializes its single argument
 * with protobuf-net's generic Serializer.Serialize, with the type inferred, then logs the route
 * and sends the stream through WebApiClient with SecurityLevel.Confirmed.
 */
namespace Connect.ServerProxy._Generated.WebServices
{
	using System;

	using Connect.ServerProxy._Generated.Enums;
	using Connect.ServerProxy._Generated.DTOs;

	using ProtoBuf;
	using UniRx;

	using Connect.ServerProxy.Internal;
	using Connect.Logging;

	public class ProfileWebService
	{
		readonly WebApiClient _webApiClient;

		internal ProfileWebService(WebApiClient webApiClient)
		{
			_webApiClient = webApiClient;
		}

		public IObservable<Unit> UpdateProfilePhoto(FileDTOU photoFile)
		{
			var stream = new System.IO.MemoryStream();
			Serializer.Serialize(stream, photoFile);

			Log.Verbose("---> {route}", "api/Profile/UpdateProfilePhoto", photoFile);

			// The untyped CallEndPoint overload returns Unit, so subscribers receive Unit values
			// rather than response data.
			return _webApiClient
				.CallEndPoint("api/Profile/UpdateProfilePhoto", SecurityLevel.Confirmed, stream)
				.Do(x => Log.Verbose("<--- {route}", "api/Profile/UpdateProfilePhoto", x));
		}

		public IObservable<Unit> UpdateNickname(string nickname)
		{
			var stream = new System.IO.MemoryStream();
			Serializer.Serialize(stream, nickname);

			Log.Verbose("---> {route}", "api/Profile/UpdateNickname", nickname);

			return _webApiClient
				.CallEndPoint("api/Profile/UpdateNickname", SecurityLevel.Confirmed, stream)
				.Do(x => Log.Verbose("<--- {route}", "api/Profile/UpdateNickname", x));
		}
	}
}
