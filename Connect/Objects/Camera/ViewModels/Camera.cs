/*
 * A camera view model whose only state is a command that opens the media gallery, with a builder
 * that creates that command from injected services. When run, the command clears the screen-space
 * stack and then either lets the user pick several images and sends each one to the active
 * conversation, or opens a selection with no images.
 */
using System;
using UniRx;
using Zenject;
using Connect.UnityBridge;
using Connect.UnityBridge.Provider;
using Connect.GUISupport;
using Connect.Utilities;
using Connect.Logging;
using Connect.MediaGallery;
using Connect.ScreenSpace;
using Connect.MessengerNetwork;

namespace Connect.Objects.Camera.ViewModels
{
    public class Camera : ViewModel
    {
        internal class Builder
        {
            //Dependencies
            [Inject]
            IMediaGalleryService MediaGalleryService;
            [Inject]
            ScreenSpaceViewStack ScreenSpaceViewStack;
            [Inject]
            IFocusObjectProvider FocusObjectProvider;
            [Inject]
            IMessengerNetworkService MessengerNetworkService;

            public Camera Build()
            {
                return new Camera(
                                    Command.Create(() => {
                                        // Both the focus and the conversation are read each time
                                        // the command runs, not when it is built, so the branch
                                        // follows the current state.
                                        if (FocusObjectProvider.CurrentFocusObject.Value == FocusObject.Letter &&         
                                            MessengerNetworkService.ActiveConversation.Value != null )
                                        {
                                            Log.Verbose("The user sees the letter and is in a conversation");
                                            ScreenSpaceViewStack.Clear();
                                            // The active conversation is read again for each
                                            // emitted URL, so every image goes to whichever
                                            // conversation is active at that moment.
                                            MediaGalleryService.SelectMultipleImages().Subscribe((URL photoURL) => {
                                                MessengerNetworkService.ActiveConversation.Value.SendImageCommand.Execute(photoURL);
                                            });
                                        }
                                        else
                                        {
                                            Log.Verbose("The user doe NOT see the letter or is NOT in a conversation");
                                            ScreenSpaceViewStack.Clear();
                                            // Subscribed without a handler, so any values this
                                            // selection emits are discarded.
                                            MediaGalleryService.SelectNoImages().Subscribe();
                                        }
                                    })
                                );
            }
        }

        public ReactiveCommand OpenMediaGallery;


        public Camera(ReactiveCommand openMediaGallery)
        {
            OpenMediaGallery = openMediaGallery;
        }
    }
}
