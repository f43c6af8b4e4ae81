/*
 * Persists a string setting value under a unique string key.
 */
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class Setting : Entity
	{
		[Key]
		public string Key { get; set; }

		public string Value { get; set; }
	}
}
