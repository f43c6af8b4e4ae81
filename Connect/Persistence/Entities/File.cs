using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.GUISupport;

namespace Connect.Persistence.Entities
{
	/// <summary>
	/// Unless URL is itself an Entity, it is embedded as a component in this table.
	/// </summary>
	public class File : Entity
	{
		[Key] public Guid ID { get; set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string FileName { get; set; }

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public URL URL { get; set; }
	}
}
