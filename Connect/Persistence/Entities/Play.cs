/*
 * Records a game between a sender and a receiver user: the game name, a condition, optional actor
 * ID strings for each side and running win and lose counts.
 */
using System;
using JetBrains.Annotations;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class Play : Entity
	{
		[Key]
		public Guid PlayID { get; set; }

		public string GameName { get; set; }

		public PlayCondition Condition { get; set; }

		public Guid SenderUserID { get; set; }

		[CanBeNull]
		public string SenderActorID { get; set; }

		public Guid ReceiverUserID { get; set; }

		[CanBeNull]
		public string ReceiverActorID { get; set; }

		public int WinCount { get; set; }

		public int LoseCount { get; set; }
	}
}
