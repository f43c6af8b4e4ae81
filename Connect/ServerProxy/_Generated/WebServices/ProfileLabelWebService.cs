/*
 * Client calls that fetch profile sections, labels, label options and a given user's label values.
 * Each call serializes lastModifiedOnClient, plus userID for values, into a protobuf body, logs
 * the route and posts it through the shared WebApiClient with SecurityLevel.Confirmed. Each reply
 * arrives as a private single-field Output struct, and Select unwraps its Value list before
 * logging, so subscribers receive the list directly. The public DTOD classes describe the rows in
 * those lists.
 */
namespace Connect.ServerProxy._Generated.WebServices
{
	using System;

	using System.Collections.Generic;
	using Connect.ServerProxy._Generated.Enums;

	using Connect.ServerProxy._Generated.DTOs;
	using UniRx;

	using ProtoBuf;

	using Connect.ServerProxy.Internal;

	using Connect.Shared.ProtoMessages.Profile;

	using Connect.Logging;


	public class ProfileLabelWebService
	{
		private readonly WebApiClient _webApiClient;

		internal ProfileLabelWebService(WebApiClient webApiClient)
		{
			this._webApiClient = webApiClient;
		}

		public IObservable<List<GetProfileSectionDTOD>> GetProfileSections(DateTime? lastModifiedOnClient)
		{
			var __tmp_stream = new System.IO.MemoryStream();
			// The nullable timestamp is serialized as the whole body with no wrapper message, the
			// same way in the next two methods.
			ProtoBuf.Serializer.Serialize<DateTime?>(__tmp_stream, lastModifiedOnClient);

			Log.Verbose("---> {route}", "api/ProfileLabel/GetProfileSections", lastModifiedOnClient);

			// Select runs before Do, so the response log receives the unwrapped list rather than
			// the Output struct.
			return _webApiClient
				.CallEndPoint<GetProfileSectionsOutput>("api/ProfileLabel/GetProfileSections", SecurityLevel.Confirmed, __tmp_stream)
				.Select(x => x.Value)
				.Do(x => Log.Verbose("<--- {route}", "api/ProfileLabel/GetProfileSections", x));
		}

		public IObservable<List<GetProfileLabelDTOD>> GetProfileLabels(DateTime? lastModifiedOnClient)
		{
			var __tmp_stream = new System.IO.MemoryStream();
			ProtoBuf.Serializer.Serialize<DateTime?>(__tmp_stream, lastModifiedOnClient);

			Log.Verbose("---> {route}", "api/ProfileLabel/GetProfileLabels", lastModifiedOnClient);

			return _webApiClient
				.CallEndPoint<GetProfileLabelsOutput>("api/ProfileLabel/GetProfileLabels", SecurityLevel.Confirmed, __tmp_stream)
				.Select(x => x.Value)
				.Do(x => Log.Verbose("<--- {route}", "api/ProfileLabel/GetProfileLabels", x));
		}

		public IObservable<List<GetProfileLabelOptionDTOD>> GetProfileLabelOptions(DateTime? lastModifiedOnClient)
		{
			var __tmp_stream = new System.IO.MemoryStream();
			ProtoBuf.Serializer.Serialize<DateTime?>(__tmp_stream, lastModifiedOnClient);

			Log.Verbose("---> {route}", "api/ProfileLabel/GetProfileLabelOptions", lastModifiedOnClient);

			return _webApiClient
				.CallEndPoint<GetProfileLabelOptionsOutput>("api/ProfileLabel/GetProfileLabelOptions", SecurityLevel.Confirmed, __tmp_stream)
				.Select(x => x.Value)
				.Do(x => Log.Verbose("<--- {route}", "api/ProfileLabel/GetProfileLabelOptions", x));
		}

		public IObservable<List<GetProfileLabelValueDTOD>> GetProfileLabelValues(Guid userID, DateTime? lastModifiedOnClient)
		{
			var __tmp_stream = new System.IO.MemoryStream();
			// Unlike the other three calls, this one takes two arguments, so userID and
			// lastModifiedOnClient are packed into GetProfileLabelValuesInput at tags 1 and 2.
			var __tmp_input = new GetProfileLabelValuesInput
			{
				userID=userID,
				lastModifiedOnClient=lastModifiedOnClient
			};
			ProtoBuf.Serializer.Serialize<GetProfileLabelValuesInput>(__tmp_stream, __tmp_input);

			Log.Verbose("---> {route}", "api/ProfileLabel/GetProfileLabelValues", __tmp_input);

			return _webApiClient
				.CallEndPoint<GetProfileLabelValuesOutput>("api/ProfileLabel/GetProfileLabelValues", SecurityLevel.Confirmed, __tmp_stream)
				.Select(x => x.Value)
				.Do(x => Log.Verbose("<--- {route}", "api/ProfileLabel/GetProfileLabelValues", x));
		}

		/// <summary>
		/// The ProtoMember tags fix each field's position on the wire, and the server's contract
		/// must use the same numbers.
		/// </summary>
		[ProtoContract]
		public class GetProfileSectionDTOD
		{
			[ProtoMember(1)]
			public String ID;

			[ProtoMember(2)]
			public String Name;

			[ProtoMember(3)]
			public Int32 Position;

			[ProtoMember(4)]
			public DateTime LastModified;
		}

		[ProtoContract]
		public class GetProfileLabelDTOD
		{
			[ProtoMember(1)]
			public String ID;

			[ProtoMember(2)]
			public String Name;

			[ProtoMember(3)]
			public Int32 Position;

			[ProtoMember(4)]
			public String ProfileSectionID;

			[ProtoMember(5)]
			public DateTime LastModified;

			[ProtoMember(6)]
			public ProfileLabelAnswerType AnswerType;
		}

		[ProtoContract]
		public class GetProfileLabelOptionDTOD
		{
			[ProtoMember(1)]
			public String ProfileLabelID;

			[ProtoMember(2)]
			public String Description;

			[ProtoMember(3)]
			public Int32 Position;

			[ProtoMember(4)]
			public DateTime LastModified;
		}

		/// <summary>
		/// Value is held as a String whatever the label's AnswerType is, and nothing in this class
		/// converts it.
		/// </summary>
		[ProtoContract]
		public class GetProfileLabelValueDTOD
		{
			[ProtoMember(1)]
			public String ProfileLabelID;

			[ProtoMember(2)]
			public String Value;

			[ProtoMember(3)]
			public DateTime LastModified;
		}

		/// <summary>
		/// The Output structs exist only to read replies: each holds its list at tag 1, and the
		/// service methods return just that Value.
		/// </summary>
		[ProtoContract]
		private struct GetProfileLabelOptionsOutput
		{
			[ProtoMember(1)]
			public List<GetProfileLabelOptionDTOD> Value;
		}

		[ProtoContract]
		private struct GetProfileLabelValuesInput
		{
			[ProtoMember(1)]
			public Guid userID;

			/// <summary>
			/// Kept nullable on the wire, matching the method parameter it is copied from.
			/// </summary>
			[ProtoMember(2)]
			public DateTime? lastModifiedOnClient;
		}

		[ProtoContract]
		private struct GetProfileLabelValuesOutput
		{
			[ProtoMember(1)]
			public List<GetProfileLabelValueDTOD> Value;
		}

		[ProtoContract]
		private struct GetProfileLabelsOutput
		{
			[ProtoMember(1)]
			public List<GetProfileLabelDTOD> Value;
		}

		[ProtoContract]
		private struct GetProfileSectionsOutput
		{
			[ProtoMember(1)]
			public List<GetProfileSectionDTOD> Value;
		}
	}
}
