/*
 * Lets a view model report which organizer page it belongs to.
 */
using Connect.Organizer.Types;

namespace Connect.Organizer.ViewModels
{
    public interface IHasPageIndex
    {
        OrganizerPageIndex PageIndex { get; }
    }
}
