/*
 * Describes a readable object (book, magazine or binder) by page count, page and front-page sizes
 * in meters and an envelope image URL.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class Readable : Entity
	{
		public enum ReadableType
		{
			Book, Magazine, Binder
		}
		[Key] public Guid ID { get; set; }

		public ReadableType Type { get; set; }

		public int NumPages { get; set; }

		public float PageWidthInMeters { get; set; }
		public float PageHeightInMeters { get; set; }
		public string EnvelopeImageURL { get; set; }
		public float FrontPageWidthInMeters { get; set; }
	}
}
