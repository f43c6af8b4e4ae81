/*
 * Base for organizer pages that are plain view models and report their tab.
 */
using Connect.GUISupport;
using Connect.Organizer.Types;

namespace Connect.Organizer.ViewModels
{
    public abstract class OrganizerPageModel : ViewModel, IHasPageIndex
    {
        public abstract OrganizerPageIndex PageIndex { get; }
    }
}
