/*
 * Enumerates the organizer tabs, from the profile through to the album.
 */
namespace Connect.Organizer.ViewModels
{
    public enum OrganizerTabType
    {
        Profile,

        Contacts,
        Messages,

        Blog,
        Album,
    }
}
