/*
 * Counterpart of OrganizerPageModel for pages based on StackedViewModel, also reporting their tab.
 */
using Connect.GUISupport;
using Connect.Organizer.Types;

namespace Connect.Organizer.ViewModels {
    public abstract class StackedOrganizerPageModel : StackedViewModel, IHasPageIndex
    {
        public abstract OrganizerPageIndex PageIndex { get; }
    }
}
