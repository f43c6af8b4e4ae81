/*
 * Fetches the readables, each an ID with its files, through one parameterless call sent with
 * SecurityLevel.Confirmed and a null body.
 */
namespace Connect.ServerProxy._Generated.WebServices
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using Connect.ServerProxy._Generated.Enums;
	using Connect.ServerProxy._Generated.DTOs;

	using ProtoBuf;
	using UniRx;

	using Connect.ServerProxy.Internal;
	using Connect.Logging;

	public class ReadablesWebService
	{
		readonly WebApiClient _webApiClient;

		internal ReadablesWebService(WebApiClient webApiClient)
		{
			_webApiClient = webApiClient;
		}

		public IObservable<ReadableInfo[]> GetReadables()
		{
			Log.Verbose("---> {route}", "api/Readables/GetReadables");

			// The reply is read as GetReadablesOutput, and Select hands back its Value array,
			// which is also what the response log receives.
			return _webApiClient
				.CallEndPoint<GetReadablesOutput>("api/Readables/GetReadables", SecurityLevel.Confirmed, null)
				.Select(x => x.Value)
				.Do(x => Log.Verbose("<--- {route}", "api/Readables/GetReadables", x));
		}

		[ProtoContract]
		struct GetReadablesOutput
		{
			[ProtoMember(1)]
			public ReadableInfo[] Value;
		}

		[ProtoContract]
		public struct ReadableInfo
		{
			[ProtoMember(1)]
			public Guid ID;

			[ProtoMember(2)]
			public IEnumerable<FileDTOD> Files;
		}
	}
}
