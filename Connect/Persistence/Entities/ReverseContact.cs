/*
 * Stores a ReverseContact per UserID with four contact-category flags, plus extension methods that
 * read and write those flags on ReverseContact and ClientContact by ContactCategoryType. Each
 * accessor maps the four enum values one-to-one onto the four flags, and any other value throws
 * ArgumentOutOfRangeException, so a new enum member needs a case added in all four switches.
 */
using System;
using System.Linq;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages.Contacts;

namespace Connect.Persistence.Entities
{
	public class ReverseContact : Entity
	{
		[Key]
		// ReSharper disable once InconsistentNaming
		public Guid UserID { get; set; }
		public bool InCategoryPrivate { get; set; }
		public bool InCategoryFriends { get; set; }
		public bool InCategoryColleagues { get; set; }
		public bool InCategoryPublic { get; set; }
	}

	public static class Extensions
	{
		/// <summary>
		/// Changes only the flag chosen by ccType; the other three flags keep their values.
		/// </summary>
		public static void SetCategory(this ReverseContact @this, ContactCategoryType ccType, bool value)
		{
			switch (ccType)
			{
				case ContactCategoryType.Private:
					@this.InCategoryPrivate = value;
					break;
				case ContactCategoryType.Friends:
					@this.InCategoryFriends = value;
					break;
				case ContactCategoryType.Colleagues:
					@this.InCategoryColleagues = value;
					break;
				case ContactCategoryType.Public:
					@this.InCategoryPublic = value;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(ccType), ccType, null);
			}
		}

		public static bool GetCategory(this ReverseContact @this, ContactCategoryType ccType)
		{
			switch (ccType)
			{
				case ContactCategoryType.Private:
					return @this.InCategoryPrivate;
				case ContactCategoryType.Friends:
					return @this.InCategoryFriends;
				case ContactCategoryType.Colleagues:
					return @this.InCategoryColleagues;
				case ContactCategoryType.Public:
					return @this.InCategoryPublic;
				default:
					throw new ArgumentOutOfRangeException(nameof(ccType), ccType, null);
			}
		}

		/// <summary>
		/// Same mapping as the ReverseContact overload, applied to ClientContact's flags.
		/// </summary>
		public static void SetCategory(this ClientContact @this, ContactCategoryType ccType, bool value)
		{
			switch (ccType)
			{
				case ContactCategoryType.Private:
					@this.InCategoryPrivate = value;
					break;
				case ContactCategoryType.Friends:
					@this.InCategoryFriends = value;
					break;
				case ContactCategoryType.Colleagues:
					@this.InCategoryColleagues = value;
					break;
				case ContactCategoryType.Public:
					@this.InCategoryPublic = value;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(ccType), ccType, null);
			}
		}

		/// <summary>
		/// Reads the one flag matching ccType; unlike GetCategoryTypes, it throws for values
		/// outside the four cases.
		/// </summary>
		public static bool GetCategory(this ClientContact @this, ContactCategoryType ccType)
		{
			switch (ccType)
			{
				case ContactCategoryType.Private:
					return @this.InCategoryPrivate;
				case ContactCategoryType.Friends:
					return @this.InCategoryFriends;
				case ContactCategoryType.Colleagues:
					return @this.InCategoryColleagues;
				case ContactCategoryType.Public:
					return @this.InCategoryPublic;
				default:
					throw new ArgumentOutOfRangeException(nameof(ccType), ccType, null);
			}
		}

		/// <summary>
		/// Returns the set categories in the fixed order Private, Friends, Colleagues, Public, e.g.
		/// Friends and Public set gives [Friends, Public], and no flags set gives an empty array.
		/// </summary>
		public static ContactCategoryType[] GetCategoryTypes(this ClientContact @this)
		{
			return new[] { ContactCategoryType.Private, ContactCategoryType.Friends, ContactCategoryType.Colleagues, ContactCategoryType.Public }
				.Where(ccType => @this.GetCategory(ccType))
				.ToArray();
		}
	}
}
