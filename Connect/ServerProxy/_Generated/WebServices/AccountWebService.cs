/*
 * Client-side calls for the account endpoints. Each public method protobuf-serializes any
 * arguments into a memory stream, logs the outgoing route and passes route, SecurityLevel.None and
 * stream to the shared WebApiClient. The returned observable gets a Do step that logs each reply.
 * Two-argument calls pack their arguments into a private input struct, and wrapped replies are
 * unwrapped with Select.
 */
namespace Connect.ServerProxy._Generated.WebServices
{
	using System;

	using Connect.ServerProxy._Generated.Enums;

	using Connect.ServerProxy._Generated.DTOs;
	using UniRx;

	using ProtoBuf;

	using Connect.ServerProxy.Internal;

	using Connect.Logging;



	public class AccountWebService
	{
		private readonly WebApiClient _webApiClient;

		internal AccountWebService(WebApiClient webApiClient)
		{
			this._webApiClient = webApiClient;
		}

		public IObservable<Int32> GetAvailableUserRank()
		{
			// No request body here: null is passed as the stream, and the Int32 reply is returned
			// as-is without any wrapper struct.
			Log.Verbose("---> {route}", "api/Account/GetAvailableUserRank");

			return _webApiClient
				.CallEndPoint<Int32>("api/Account/GetAvailableUserRank", SecurityLevel.None, null)
				.Do(x => Log.Verbose("<--- {route}", "api/Account/GetAvailableUserRank", x));
		}

		public IObservable<AvailableUserRanks> GetAvailableUserRanks()
		{
			Log.Verbose("---> {route}", "api/Account/GetAvailableUserRanks");

			// The reply is deserialized as GetAvailableUserRanksOutput, and Select unwraps Value
			// so subscribers receive the AvailableUserRanks object itself.
			return _webApiClient
				.CallEndPoint<GetAvailableUserRanksOutput>("api/Account/GetAvailableUserRanks", SecurityLevel.None, null)
				.Select(x => x.Value)
				.Do(x => Log.Verbose("<--- {route}", "api/Account/GetAvailableUserRanks", x));
		}

		public IObservable<Boolean> IsValidUnlockCode(String kickstarterUnlockCode)
		{
			// The single string argument is serialized directly as the whole body, not inside a
			// wrapper message.
			var __tmp_stream = new System.IO.MemoryStream();
			ProtoBuf.Serializer.Serialize<String>(__tmp_stream, kickstarterUnlockCode);

			Log.Verbose("---> {route}", "api/Account/IsValidUnlockCode", kickstarterUnlockCode);

			return _webApiClient
				.CallEndPoint<Boolean>("api/Account/IsValidUnlockCode", SecurityLevel.None, __tmp_stream)
				.Do(x => Log.Verbose("<--- {route}", "api/Account/IsValidUnlockCode", x));
		}

		public IObservable<CreateAccountResult> CreateAccount(AccountInfo accountInfo, DeviceInfo deviceInfo)
		{
			var __tmp_stream = new System.IO.MemoryStream();
			// Both arguments go into one CreateAccountInput, so the body is a single protobuf
			// message with accountInfo at tag 1 and deviceInfo at tag 2.
			var __tmp_input = new CreateAccountInput
			{
				accountInfo=accountInfo,
				deviceInfo=deviceInfo
			};
			ProtoBuf.Serializer.Serialize<CreateAccountInput>(__tmp_stream, __tmp_input);

			// This outgoing log is written when the method is called, before anything subscribes
			// to the returned observable.
			Log.Verbose("---> {route}", "api/Account/CreateAccount", __tmp_input);

			return _webApiClient
				.CallEndPoint<CreateAccountResult>("api/Account/CreateAccount", SecurityLevel.None, __tmp_stream)
				.Do(x => Log.Verbose("<--- {route}", "api/Account/CreateAccount", x));
		}

		/// <summary>
		/// The ProtoMember numbers in these contracts are the field tags on the wire, so changing
		/// one breaks agreement with the server's messages.
		/// </summary>
		[ProtoContract]
		public class AvailableUserRanks
		{
			[ProtoMember(1)]
			public Int32 RankWithKickstarter;

			[ProtoMember(2)]
			public Int32 RankWithoutKickstarter;
		}

		[ProtoContract]
		public struct AccountInfo
		{
			[ProtoMember(1)]
			public String PhoneNumber;

			[ProtoMember(2)]
			public Byte[] PublicKey;

			[ProtoMember(3)]
			public String KickstarterUnlockCode;

			[ProtoMember(4)]
			public String EmailAddress;
		}

		[ProtoContract]
		private struct CreateAccountInput
		{
			[ProtoMember(1)]
			public AccountInfo accountInfo;

			[ProtoMember(2)]
			public DeviceInfo deviceInfo;
		}

		[ProtoContract]
		public struct CreateAccountResult
		{
			[ProtoMember(1)]
			public Guid UserID;

			[ProtoMember(2)]
			public Guid SessionID;

			[ProtoMember(3)]
			public String ErrorMessage;

			[ProtoMember(4)]
			public DateTime ActivationCodeValidUntil;

			[ProtoMember(5)]
			public Boolean AccountWasRestored;
		}

		[ProtoContract]
		public struct DeviceInfo
		{
			[ProtoMember(1)]
			public String Identifier;

			[ProtoMember(2)]
			public String Model;

			[ProtoMember(3)]
			public String Type;

			[ProtoMember(4)]
			public String Name;

			[ProtoMember(5)]
			public Byte[] PublicKey;
		}

		/// <summary>
		/// This private wrapper is used only to read the GetAvailableUserRanks reply before Select
		/// unwraps it.
		/// </summary>
		[ProtoContract]
		private struct GetAvailableUserRanksOutput
		{
			[ProtoMember(1)]
			public AvailableUserRanks Value;
		}
	}
}
