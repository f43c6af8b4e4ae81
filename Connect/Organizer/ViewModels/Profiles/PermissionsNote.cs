/*
 * Builds a permissions note with no entries, whose close command clears the whole screen-space
 * view stack. It also defines an entry type whose builder returns an entry with every property
 * left at its default.
 */
using Connect.GUISupport.FormElements;
using Connect.ScreenSpace;
using Connect.Utilities;
using UniRx;
using Zenject;

namespace Connect.Organizer.ViewModels.Profiles
{
    public class PermissionsNote : GUISupport.ViewModel
    {
        public ReactiveCommand CloseCommand { get; private set; }
        public PermissionsNoteEntry[] Entries { get; private set; }


        //
        // Inner classes
        //

        internal class Builder
        {
            [Inject] ScreenSpaceViewStack ScreenSpaceViewStack;

            public PermissionsNote Build()
            {
                var note = new PermissionsNote()
                    {
                        CloseCommand = new ReactiveCommand(),
                        Entries = new PermissionsNoteEntry[0]
                    };
                // Clears the entire screen-space stack rather than popping one view, so any other
                // screen-space views close together with the note.
                note.CloseCommand.Subscribe(_ =>
                    {
                        ScreenSpaceViewStack.Clear();
                    });
                return note;
            }
        }
    }

    public class PermissionsNoteEntry
    {
        public ReactiveProperty<bool> IsEnabled { get; private set; }
        public string Name { get; private set; }
        public string IconURL { get; private set; }


        //
        // Inner classes
        //

        internal class Builder
        {
            public PermissionsNoteEntry Build()
            {
                // No property is set, so IsEnabled, Name and IconURL stay null.
                return new PermissionsNoteEntry();
            }
        }
    }
}
