/*
 * Builds the view models for a list of recommended users. A reactive array of user infos becomes
 * one entry per user, and each entry can add that user as a contact or open their profile. Adding
 * a contact calls the contact service and then writes a shorter array back into the shared
 * reactive property, which rebuilds the entry list without that user. Each entry's profile command
 * gets the same array, index and add callback, so the profile view adds contacts through the same
 * path.
 */
using System;
using System.Linq;
using Connect.Common;
using Connect.Contacts;
using Connect.GUISupport;
using Connect.GUISupport.GUIBridge;
using Connect.Organizer.ViewModels.Profiles;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Translation;
using Connect.UnityBridge.Provider;
using Connect.User.ViewModels;
using Connect.Utilities;
using Connect.Utilities.Collections;
using ModestTree;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Organizer.ViewModels.Contacts
{
    public class ContactRecommendationsEntry : ViewModel
    {
        internal class Builder
        {
            [Inject] private OrganizerViewStack  OrganizerViewStack;
            [Inject] private ContactRecommendationProfile.Builder ContactRecommendationProfileBuilder;
            [Inject] private IProfilePlaceholderProvider ProfilePlaceholderProvider;
            
            public ContactRecommendationsEntry Build(
                ConnectUserInfo[] infos,
                int index, 
                Action<ConnectUserInfo> onAddAsContact
                )
            {
                // The index must lie within infos. The whole array and the index are passed on
                // together, so the profile builder gets the same context as the entry.
                var info = infos[index];
                // The photo stream merges the human placeholder with the URL load, so the loader
                // gets the placeholder texture as well as the user's photo scaled to the requested
                // resolution.
                return new ContactRecommendationsEntry
                {
                    Name = info.Name,
                    Photo = new ScaledTextureLoader((res) => Observable.Merge(
                        ProfilePlaceholderProvider.getProfilePlaceholder_Human(), 
                        TextureUtils.LoadScaledFromURL(info.PhotoURL).Invoke(res)
                        )),
                    AddUserContactCommand = Command.Create(() => onAddAsContact(info)),
                    OpenProfileCommand = OrganizerViewStack.CreateLoadCommand(() =>ContactRecommendationProfileBuilder.Build(infos, index, onAddAsContact))
                };
            }
        }
        
        public IObservable<string> Name { get; private set; }
        public ScaledTextureLoader Photo { get; private set; }
        public ReactiveCommand AddUserContactCommand { get; private set; }
        /// <summary>
        /// The lambda builds the recommendation profile only when the command runs, not when the
        /// entry is created.
        /// </summary>
        public ReactiveCommand OpenProfileCommand { get; private set; }
    }

    public class ContactRecommendations : StackedViewModel
    {
        internal class Builder
        {
            [Inject] private IContactService ContactService; 
            [Inject] private ContactRecommendationsEntry.Builder ContactRecommendationsEntryBuilder;
            
            public ContactRecommendations Build(IObservable<ConnectUserInfo[]> resultsObservable)
            {
                // The add callback below also writes this property, so both the source stream and
                // local removals drive the entry list.
                var resultsProp = resultsObservable.ToReactiveProperty();

                // Each new results array rebuilds the full list. For example, three results give
                // entries for indices 0, 1 and 2; adding the user at index 1 sets a two-element
                // array, which yields two fresh entries.
                ReactiveList<ContactRecommendationsEntry> entries = resultsProp.Select(results => 
                    Enumerable.Range(0, results.Length)
                        .Select(index => ContactRecommendationsEntryBuilder.Build(results, index, (info) =>
                        {
                            // The contact is added in the Public category before the user is
                            // dropped from the list.
                            ContactService.AddContact(NetworkUser.FromConnectUserID(info.ConnectUserID), ContactCategoryType.Public);
                            
                            // Writing the property re-runs the Select above, and results is the
                            // array this entry was built from. A later emission from the source
                            // stream replaces this value.
                            resultsProp.Value = results.Except(info).ToArray();
                        }))
                        .ToList())
                    .ToReactiveList();   
                
                return new ContactRecommendations(
                    Translator.tr2(R.ContactsTitleRecommended),
                    entries
                );
            }
        }
        
        public ContactRecommendations(IReadOnlyReactiveProperty<string> label, IReadOnlyReactiveList<ContactRecommendationsEntry> entries)
        {
            Label = label;
            Entries = entries;
        }
        
        public IReadOnlyReactiveProperty<string> Label { get; }
        public IReadOnlyReactiveList<ContactRecommendationsEntry> Entries { get; }
    }
    
}
