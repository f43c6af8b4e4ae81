/*
 * Stores float trait values for one duckling, keyed by ItemStackID so it shares that key value
 * with an ItemStack: a trick bias plus positive and negative unlock values for each of head, body,
 * arms and tail, and a confidence value.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class PetDuckling : Entity
	{
		[Key]
		public Guid ItemStackID { get; set; }

		public float HeadTrickBias { get; set; }

		public float BodyTrickBias { get; set; }

		public float ArmsTrickBias { get; set; }

		public float TailTrickBias { get; set; }

		public float UnlockedHeadTrickPositive { get; set; }

		public float UnlockedBodyTrickPositive { get; set; }

		public float UnlockedArmsTrickPositive { get; set; }

		public float UnlockedTailTrickPositive { get; set; }

		public float UnlockedHeadTrickNegative { get; set; }

		public float UnlockedBodyTrickNegative { get; set; }

		public float UnlockedArmsTrickNegative { get; set; }

		public float UnlockedTailTrickNegative { get; set; }

		public float Confidence { get; set; }
	}
}
