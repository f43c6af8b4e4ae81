/*
 * Exposes the array of contact category tabs an interactor supplies.
 */
using Connect.Organizer.ViewModels;

namespace Connect.Organizer.Types
{
    internal interface IContactCategoryTabInteractor
    {
        ContactCategoryTab[] CategoryTabs { get; }
    }
}
