/*
 * Holds static triggers that tutorial quests observe to learn that the user performed an action.
 * Code outside the tutorial fires them, and each quest's OnConditionMet subscribes to the trigger
 * it needs. Every trigger is constructed with false. Because the fields are static, the mobile and
 * desktop quest lists and all their quests share the same instances, so a firing reaches whichever
 * quests are subscribed at that moment.
 */
using Connect.Utilities.Types;

namespace Connect.TutorBot
{
    public static class QuestTrigger
    {
        public static Trigger MovedToLeftViewport = new Trigger(false);
        public static Trigger MovedToRightViewport = new Trigger(false);
        public static Trigger SelfProfileNickNameEditModeActivated = new Trigger(false);
        public static Trigger ChangeProfilePhotoCommandExecuted  = new Trigger(false);
        public static Trigger SwipeToChangeContact = new Trigger(false);
        public static Trigger ZoomInModeEntered = new Trigger(false);
        public static Trigger ZoomInModeExited = new Trigger(false);
        public static Trigger ExternalMessengerIconLongClicked = new Trigger(false);
        public static Trigger ContactFinderEntered = new Trigger(false);
        public static Trigger ContactSearchButtonClicked = new Trigger(false);
        public static Trigger ContactFilterButtonCLicked = new Trigger(false);
        public static Trigger ContactRemoveConfirmationShowed = new Trigger(false);
        public static Trigger ContactAddedToCategory = new Trigger(false);
        /// <summary>
        /// Watched by the Lecture10 quest, which completes on its first firing.
        /// </summary>
        public static Trigger ContactRequestsWindowEntered = new Trigger(false);
        /// <summary>
        /// Watched by the Lecture11 quest; only its first firing per subscription counts.
        /// </summary>
        public static Trigger ContactsWasFilteredUsingCategory = new Trigger(false);
        public static Trigger ProfileInformationSaved = new Trigger(false);
        public static Trigger PreviewHowCategorySeeYourProfile = new Trigger(false);
        public static Trigger ChatAttachmentsOpened = new Trigger(false);
        public static Trigger ChatMessageSent = new Trigger(false);
        public static Trigger CoinClicked = new Trigger(false);
        public static Trigger GoBackFromConversation = new Trigger(false);
        public static Trigger ContactProfileOpened = new Trigger(false);
        public static Trigger MessengerNotificationClicked = new Trigger(false);
        public static Trigger swipeInSmiliesWindow = new Trigger(false);
        public static Trigger Sticker3DSent = new Trigger(false);
        public static Trigger FreeNavigationModeEntered = new Trigger(false);
        public static Trigger DeviceWasShaken = new Trigger(false);
        public static Trigger VRModeEntered = new Trigger(false);
        public static Trigger AlbumOpened = new Trigger(false);
    }
}
