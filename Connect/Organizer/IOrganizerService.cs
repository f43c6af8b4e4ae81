/*
 * Declares the call that opens and focuses a network user's contact profile.
 */
using Connect.Common;

namespace Connect.Organizer
{
    public interface IOrganizerService
    {
        void OpenAndFocusContactProfile(NetworkUser networkUser);
    }
}
