/*
 * Named integer constants 0 through 8, each value fixed explicitly so reordering members keeps
 * numbers.
 */
namespace Connect.Translation
{
    public enum Kind
    {
        R = 0,
        ItemName = 1,
        ItemDescription = 2,
        ContactCategoryType = 3,
        ProfileSection = 4,
        ProfileLabel = 5,
        ProfileLabelOptionValue = 6,
        FormElementDropdownEnum = 7,
        GameName = 8,
    }
}
