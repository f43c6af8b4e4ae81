/*
 * Stores metadata for an audio recording keyed by FileID: a name, a length in whole seconds and a
 * free-form category string.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class AudioRecording : Entity
	{
		[Key]
		public Guid FileID { get; set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string RecordingName { get; set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public int LengthInSeconds { get; set; }

		public string Category { get; set; }
	}
}
