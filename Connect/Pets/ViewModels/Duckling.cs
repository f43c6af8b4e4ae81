/*
 * Defines the duckling pet view model. A static table maps item definition IDs to fur types. Each
 * instance holds its fur, a hash taken from its item stack ID, and thirteen reactive float
 * properties tied to a persisted PetDuckling record. Builder is the way in: from a fur and an item
 * stack ID it derives the hash and gets the observable record, seeding a new one with random
 * values and unit unlock limits. It then passes both to the constructor, which binds every
 * property to a field of that record.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Connect.Persistence.Types;
using Connect.Persistence.Entities;
using Connect.GUISupport;
using Connect.Utilities.ExtensionMethods;


namespace Connect.Pets.ViewModels {
	public class Duckling : ViewModel {

		// Data relevant module -----
		public static readonly Dictionary<Guid, FurType> Skins = new Dictionary<Guid, FurType>() {
			{ new Guid("91f9033a-7141-11e7-8cf7-a6006ad3dba0"), FurType.Yellow },
			{ new Guid("91f90ccc-7141-11e7-8cf7-a6006ad3dba0"), FurType.Gray },
			{ new Guid("91f90f24-7141-11e7-8cf7-a6006ad3dba0"), FurType.Tiger },
			{ new Guid("91f9103c-7141-11e7-8cf7-a6006ad3dba0"), FurType.Black },
			{ new Guid("e5eb9f12-7145-11e7-8cf7-a6006ad3dba0"), FurType.Radioactive },
			{ new Guid("91f9233b-7141-11e7-8cf7-a6006ad3dba0"), FurType.YellowTiger },
			{ new Guid("91f9233c-7141-11e7-8cf7-a6006ad3dba0"), FurType.White },
		};
		// --------------------


		// Instanced -----
		public FurType Fur { get; }
		/// <summary>
		/// Read from the first four bytes of the item stack GUID, so a given stack always gets the
		/// same value.
		/// </summary>
		public int FurGenerationHash { get; }

		/// <summary>
		/// Per-body-part trick biases, seeded for a new record with random values between -0.5 and
		/// 0.5.
		/// </summary>
		public ReactiveProperty<float> HeadTrickBias { get; }
		public ReactiveProperty<float> BodyTrickBias { get; }
		public ReactiveProperty<float> ArmsTrickBias { get; }
		public ReactiveProperty<float> TailTrickBias { get; }

		/// <summary>
		/// Unlocked trick limits in each direction per body part, seeded for a new record as +1 for
		/// positive and -1 for negative.
		/// </summary>
		public ReactiveProperty<float> UnlockedHeadTrickPositive { get; }
		public ReactiveProperty<float> UnlockedBodyTrickPositive { get; }
		public ReactiveProperty<float> UnlockedArmsTrickPositive { get; }
		public ReactiveProperty<float> UnlockedTailTrickPositive { get; }
		public ReactiveProperty<float> UnlockedHeadTrickNegative { get; }
		public ReactiveProperty<float> UnlockedBodyTrickNegative { get; }
		public ReactiveProperty<float> UnlockedArmsTrickNegative { get; }
		public ReactiveProperty<float> UnlockedTailTrickNegative { get; }

		/// <summary>
		/// Seeded for a new record with a random value between -0.5 and 0.5, like the trick biases.
		/// </summary>
		public ReactiveProperty<float> Confidence { get; }
		// --------------------

		
		// Creation -----
		public Duckling(
			FurType fur,
			int furGenerationHash,
			ObservableEntity<PetDuckling> entity
		) {
			Fur = fur;
			FurGenerationHash = furGenerationHash;

			// Bind bidirectionally with persistance layer.
			HeadTrickBias = entity.BidirectionalBind(e => e.HeadTrickBias, (e, v) => e.HeadTrickBias = v);
			// In each call the getter and setter must name the same PetDuckling field, or the
			// property would read one value and store into another.
			BodyTrickBias = entity.BidirectionalBind(e => e.BodyTrickBias, (e, v) => e.BodyTrickBias = v);
			ArmsTrickBias = entity.BidirectionalBind(e => e.ArmsTrickBias, (e, v) => e.ArmsTrickBias = v);
			TailTrickBias = entity.BidirectionalBind(e => e.TailTrickBias, (e, v) => e.TailTrickBias = v);
			UnlockedHeadTrickPositive = entity.BidirectionalBind(e => e.UnlockedHeadTrickPositive, (e, v) => e.UnlockedHeadTrickPositive = v);
			UnlockedBodyTrickPositive = entity.BidirectionalBind(e => e.UnlockedBodyTrickPositive, (e, v) => e.UnlockedBodyTrickPositive = v);
			UnlockedArmsTrickPositive = entity.BidirectionalBind(e => e.UnlockedArmsTrickPositive, (e, v) => e.UnlockedArmsTrickPositive = v);
			UnlockedTailTrickPositive = entity.BidirectionalBind(e => e.UnlockedTailTrickPositive, (e, v) => e.UnlockedTailTrickPositive = v);
			UnlockedHeadTrickNegative = entity.BidirectionalBind(e => e.UnlockedHeadTrickNegative, (e, v) => e.UnlockedHeadTrickNegative = v);
			UnlockedBodyTrickNegative = entity.BidirectionalBind(e => e.UnlockedBodyTrickNegative, (e, v) => e.UnlockedBodyTrickNegative = v);
			UnlockedArmsTrickNegative = entity.BidirectionalBind(e => e.UnlockedArmsTrickNegative, (e, v) => e.UnlockedArmsTrickNegative = v);
			UnlockedTailTrickNegative = entity.BidirectionalBind(e => e.UnlockedTailTrickNegative, (e, v) => e.UnlockedTailTrickNegative = v);
			Confidence = entity.BidirectionalBind(e => e.Confidence, (e, v) => e.Confidence = v);
		}


		/// <summary>
		/// Takes no dependencies, so callers such as the view stack can receive it by injection and
		/// call Build with only a fur and an item stack ID.
		/// </summary>
		internal class Builder {
			public Duckling Build(FurType furType, Guid itemStackID) {
				return new Duckling(
					furType,
					GetFurGenerationHash(itemStackID),
					GetObservableEntity(itemStackID)
				);
			}


			/// <summary>
			/// ToByteArray puts the GUID's first group first, in little-endian order. A GUID
			/// beginning 00000001 gives the bytes 01 00 00 00, which read back as 1 on a
			/// little-endian machine.
			/// </summary>
			private int GetFurGenerationHash(Guid itemStackID) {
				return BitConverter.ToInt32(itemStackID.ToByteArray(), 0);
			}


			/// <summary>
			/// The factory fills in all thirteen bound fields plus the item stack ID, so a newly
			/// made record starts with a value for every property the constructor binds.
			/// </summary>
			private ObservableEntity<PetDuckling> GetObservableEntity(Guid itemStackID) {
				return ObservableEntity<PetDuckling>.ObserveOrCreate(itemStackID, () => new PetDuckling {
					ItemStackID = itemStackID,

					HeadTrickBias = Utilities.Random.Float(-0.5f, 0.5f),
					BodyTrickBias = Utilities.Random.Float(-0.5f, 0.5f),
					ArmsTrickBias = Utilities.Random.Float(-0.5f, 0.5f),
					TailTrickBias = Utilities.Random.Float(-0.5f, 0.5f),

					UnlockedHeadTrickPositive = 1f,
					UnlockedBodyTrickPositive = 1f,
					UnlockedArmsTrickPositive = 1f,
					UnlockedTailTrickPositive = 1f,
					UnlockedHeadTrickNegative = -1f,
					UnlockedBodyTrickNegative = -1f,
					UnlockedArmsTrickNegative = -1f,
					UnlockedTailTrickNegative = -1f,

					Confidence = Utilities.Random.Float(-0.5f, 0.5f),
				});
			}
		}


		/// <summary>
		/// Spotted has no entry in Skins, so no item definition ID maps to it.
		/// </summary>
		public enum FurType {
			Yellow,
			Gray,
			Tiger,
			YellowTiger,
			Black,
			Radioactive,
			White,
			Spotted
		}
	}
}
