/*
 * Identifies an organizer page by its tab type, with value equality so different instances for the
 * same tab compare equal.
 */
using Connect.Organizer.ViewModels;

namespace Connect.Organizer.Types
{
    public class OrganizerPageIndex
    {
        public OrganizerTabType OrganizerTabType { get; }


        public OrganizerPageIndex(OrganizerTabType organizerTabType)
        {
            OrganizerTabType = organizerTabType;
        }

        protected bool Equals(OrganizerPageIndex other)
        {
            return OrganizerTabType == other.OrganizerTabType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Because the runtime types must match exactly, a subclass instance never equals a
            // plain OrganizerPageIndex with the same tab type.
            if (obj.GetType() != GetType()) return false;
            return Equals((OrganizerPageIndex) obj);
        }

        public override int GetHashCode()
        {
            return (int) OrganizerTabType;
        }

        public static bool operator ==(OrganizerPageIndex left, OrganizerPageIndex right)
        {
            // This binds to the static object.Equals, which handles nulls (two nulls are equal)
            // before calling the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(OrganizerPageIndex left, OrganizerPageIndex right)
        {
            return !Equals(left, right);
        }
    }
}
