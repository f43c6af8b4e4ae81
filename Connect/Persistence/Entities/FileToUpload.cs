/*
 * Persists a URL value under its own Guid key, one row per file to upload.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.GUISupport;

namespace Connect.Persistence.Entities
{
	public class FileToUpload : Entity
	{
		[Key] public Guid ID { get; set; }

		public URL URL { get; set; }
	}
}
