/*
 * Client calls for uploading and downloading a file. Each method protobuf-serializes its one
 * argument into a memory stream, logs the route and sends it through the shared WebApiClient with
 * SecurityLevel.Confirmed, logging each reply.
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



	public class FileWebService
	{
		private readonly WebApiClient _webApiClient;

		internal FileWebService(WebApiClient webApiClient)
		{
			this._webApiClient = webApiClient;
		}

		public IObservable<Unit> UploadFile(FileDTOU dto)
		{
			var __tmp_stream = new System.IO.MemoryStream();
			ProtoBuf.Serializer.Serialize<FileDTOU>(__tmp_stream, dto);

			Log.Verbose("---> {route}", "api/File/UploadFile", dto);

			// The untyped CallEndPoint overload yields Unit, so subscribers get Unit values rather
			// than response data.
			return _webApiClient
				.CallEndPoint("api/File/UploadFile", SecurityLevel.Confirmed, __tmp_stream)
				.Do(x => Log.Verbose("<--- {route}", "api/File/UploadFile", x));
		}

		public IObservable<FileDTOD> DownloadFile(Guid fileID)
		{
			var __tmp_stream = new System.IO.MemoryStream();
			// The Guid alone is the request body, and the reply is deserialized straight into
			// FileDTOD.
			ProtoBuf.Serializer.Serialize<Guid>(__tmp_stream, fileID);

			Log.Verbose("---> {route}", "api/File/DownloadFile", fileID);

			return _webApiClient
				.CallEndPoint<FileDTOD>("api/File/DownloadFile", SecurityLevel.Confirmed, __tmp_stream)
				.Do(x => Log.Verbose("<--- {route}", "api/File/DownloadFile", x));
		}
	}
}
