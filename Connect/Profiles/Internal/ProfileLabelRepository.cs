/*
 * Keeps a local store of profile sections, labels, label options and per-user label values in step
 * with a web service, and builds them into ordered section definitions. When injection completes,
 * three incremental downloads each ask the server only for rows newer than the latest local
 * LastModified and save what comes back. The readers join labels with their options, permissions
 * and values inside one Database.Read, group labels by section, and order both sections and labels
 * by Position. A user's values come from the stored rows merged with a server refresh that is
 * cached per user. Local edits to values and permissions are stamped with the current UTC time,
 * written, and then passed to SyncProfileLabel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Profiles.Types;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;
using Connect.User.Service;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Zenject;

namespace Connect.Profiles.Internal {
    internal partial class ProfileLabelRepository {
        /// <summary>
        /// Holds the server refresh of label values per user ID, so repeated lookups for the same
        /// user share one request pipeline; the one-minute span is given to the cache's
        /// constructor.
        /// </summary>
        private readonly ReactiveCache<Guid, ProfileLabelValue[]> _getCurrentLabelValuesCache = new ReactiveCache<Guid, ProfileLabelValue[]>(TimeSpan.FromMinutes(1));

        /// <summary>
        /// Supplies the sections, labels, options and values endpoints; it must be injected before
        /// Init runs.
        /// </summary>
        [Inject]
        private ProfileLabelWebService ProfileLabelWebService;
        [Inject]
        private IUserService UserService;

        /// <summary>
        /// Zenject calls inject methods only after the fields above are filled, so the web service
        /// is ready when the downloads start.
        /// </summary>
        [Inject]
        private void Init() {
            // The three downloads are started independently and nothing orders them, so labels may
            // be saved before the sections they point to.
            this.DownloadProfileSections();
            this.DownloadProfileLabels();
            this.DownloadProfileLabelOptions();
        }


        /// <summary>
        /// Uses the newest stored section's LastModified as the "since" value; on an empty table
        /// the Select yields null, which the web service is given as-is. Each returned DTO is
        /// mapped to an entity and saved.
        /// </summary>
        private void DownloadProfileSections() {
            Database.Read<ProfileSection>(db => db.ProfileSections.OrderByDescending(x => x.LastModified).FirstOrDefault())
                    .Select(x => x?.LastModified)
                    .ContinueWith(ProfileLabelWebService.GetProfileSections)
                    .Split()
                    .Select(dto => new ProfileSection {
                        ID = dto.ID,
                        Name = dto.Name,
                        Position = dto.Position,
                        LastModified = dto.LastModified
                    })
                    .Subscribe(Database.Save);
        }

        /// <summary>
        /// Passing true keeps labels that the user has no value for, so a full editing form can be
        /// shown instead of only the answered labels.
        /// </summary>
        public IObservable<ProfileSectionDefinition[]> GetProfileSections(Guid userID, bool includeUnpopulatedLabels = false) {
            // The merged value stream can carry both stored and server-refreshed values, and each
            // set is turned into section definitions in its own read.
            return GetCachedAndCurrentLabelValues(userID)
                .Then(values => Database.Read(db => {
                    // The label named "Nickname" is always left out of this view, whichever way
                    // includeUnpopulatedLabels is set.
                    IQueryable<ProfileLabel> labels = db.ProfileLabels.Where(label => label.Name != "Nickname");
                    if(!includeUnpopulatedLabels) {
                        List<string> labelIDs = values.Select(v => v.ProfileLabelID).ToList();

                        // A label survives if the user has a value for it or if its section ID
                        // equals the literal shown here. For example, with values for labels "a"
                        // and "b", a label "c" outside that section is dropped.
                        labels = labels.Where(l => l.ProfileSectionID == ".." || labelIDs.Contains(l.ProfileLabelID));
                    }

                    List<ProfileLabel> labelDefinitions = labels.ToList();

                    // Options are ordered by Position and brought into memory before grouping, so
                    // each label's option list keeps that order.
                    Dictionary<string, List<ProfileLabelOptionDefinition>> optionsByLabelID =
                        db.ProfileLabelOptions.OrderBy(x => x.Position).ToList().GroupBy(x => x.ProfileLabelID)
                            .ToDictionary(x => x.Key, x => x.Select(o => new ProfileLabelOptionDefinition() {
                                ID = o.ProfileLabelOptionID,
                                Value = o.Description
                            }).ToList());

                    // ToDictionary on the inner group requires at most one permission row per
                    // label and contact category; a second row for the same pair would throw.
                    Dictionary<string, Dictionary<ContactCategoryType, ProfileLabelPermissionType>> permissionsByLabelID =
                            db.ProfileLabelPermissions.GroupBy(x => x.ProfileLabelID)
                                .ToDictionary(g => g.Key, g => g.ToDictionary(lp => lp.ContactCategory, lp => lp.Permission));

                    // A label with no matching value gets "", and if several values match a label
                    // the first one wins.
                    Dictionary<ProfileLabel, string> valueByLabel = labelDefinitions.ToDictionary(label => label, label => values.FirstOrDefault(val => val.ProfileLabelID == label.ProfileLabelID)?.Value ?? "");

                    // Each section ID used by a label must match exactly one ProfileSections row,
                    // because Single is used. Sections are then ordered by their own Position and
                    // their labels by label Position.
                    return labelDefinitions.GroupBy(x => x.ProfileSectionID).ToDictionary(x => db.ProfileSections.Single(s => s.ID == x.Key), x => x.ToList())
                                           .OrderBy(kv => kv.Key.Position)
                                           .Select(kv => {
                                                var section = kv.Key;
                                                var sectionLabels = kv.Value;
                                                return new ProfileSectionDefinition() {
                                                    ProfileSectionID = section.ID,
                                                    Name = section.Name,
                                                    ProfileLabels = sectionLabels.OrderBy(label => label.Position)
                                                                          .Select(label => new ProfileLabelValueDefinition() {
                                                                               ProfileLabelID = label.ProfileLabelID,
                                                                               Name = label.Name,
                                                                               Value = valueByLabel[label],
                                                                               Options = optionsByLabelID.GetValueOr(label.ProfileLabelID, null),
                                                                               Permissions = permissionsByLabelID.GetValueOr(label.ProfileLabelID, null),
                                                                               AnswerType = label.AnswerType
                                                                           })
                                                                          .ToArray()
                                                };
                                            })
                                            .ToArray();
                }));
        }

        /// <summary>
        /// Unlike GetProfileSections, this needs no user: it keeps every label, including
        /// "Nickname", gives every value as "", and leaves Permissions unset.
        /// </summary>
        public IObservable<ProfileSectionDefinition[]> GetAllProfileSections() {
            return Database.Read(db => {
                List<ProfileLabel> labelDefinitions = db.ProfileLabels.ToList();

                Dictionary<string, List<ProfileLabelOptionDefinition>> optionsByLabelID = db.ProfileLabelOptions.OrderBy(x => x.Position).ToList().GroupBy(x => x.ProfileLabelID).ToDictionary(x => x.Key, x => x.Select(o => new ProfileLabelOptionDefinition() {
                                                                                                                                                            ID = o.ProfileLabelOptionID,
                                                                                                                                                            Value = o.Description
                                                                                                                                                        }).ToList());
                // Every label maps to an empty value, which keeps the projection below the same
                // shape as in GetProfileSections.
                Dictionary<ProfileLabel, string> valueByLabel = labelDefinitions.ToDictionary(label => label, label => "");

                return labelDefinitions.GroupBy(x => x.ProfileSectionID).ToDictionary(x => db.ProfileSections.Single(s => s.ID == x.Key), x => x.ToList())
                                       .OrderBy(kv => kv.Key.Position)
                                       .Select(x => {
                                            var section = x.Key;
                                            var labels = x.Value;
                                            return new ProfileSectionDefinition() {
                                                ProfileSectionID = section.ID,
                                                Name = section.Name,
                                                ProfileLabels = labels.OrderBy(label => label.Position)
                                                                      .Select(label => new ProfileLabelValueDefinition() {
                                                                           ProfileLabelID = label.ProfileLabelID,
                                                                           Name = label.Name,
                                                                           Value = valueByLabel[label],
                                                                           Options = optionsByLabelID.GetValueOr(label.ProfileLabelID, null),
                                                                           AnswerType = label.AnswerType
                                                                       })
                                                                      .ToArray()
                                            };
                                        })
                                        .ToArray();
           });
        }

        /// <summary>
        /// Works like DownloadProfileSections: it sends the newest stored label's LastModified, or
        /// null on an empty table, and saves each returned label with its section ID and answer
        /// type.
        /// </summary>
        private void DownloadProfileLabels() {
            Database.Read<ProfileLabel>(db => db.ProfileLabels.OrderByDescending(x => x.LastModified).FirstOrDefault())
                    .Select(x => x?.LastModified)
                    .ContinueWith(ProfileLabelWebService.GetProfileLabels)
                    .Split()
                    .Select(dto => new ProfileLabel() {
                        ProfileLabelID = dto.ID,
                        Name = dto.Name,
                        Position = dto.Position,
                        ProfileSectionID = dto.ProfileSectionID,
                        LastModified = dto.LastModified,
                        AnswerType = dto.AnswerType
                    })
                    .Subscribe(Database.Save);
        }

        /// <summary>
        /// Works like the other downloads, but the server gives options no ID of their own, so one
        /// is built locally.
        /// </summary>
        private void DownloadProfileLabelOptions() {
            Database.Read<ProfileLabelOption>(db => db.ProfileLabelOptions.OrderByDescending(x => x.LastModified).FirstOrDefault())
                    .Select(x => x?.LastModified)
                    .ContinueWith(ProfileLabelWebService.GetProfileLabelOptions)
                    .Split()
                    .Select(dto => new ProfileLabelOption() {
                        ProfileLabelOptionID = string.Format("{0}_{1}", dto.ProfileLabelID, dto.Position),
                        ProfileLabelID = dto.ProfileLabelID,
                        Description = dto.Description,
                        Position = dto.Position,
                        LastModified = dto.LastModified,
                    })
                    .Subscribe(Database.Save);
        }

        /// <summary>
        /// Both sources are subscribed at once, so callers should expect more than one value array
        /// for a single request.
        /// </summary>
        private IObservable<ProfileLabelValue[]> GetCachedAndCurrentLabelValues(Guid userID) {
            IObservable<ProfileLabelValue[]> fromCache = GetCachedLabelValues(userID);
            IObservable<ProfileLabelValue[]> fromServer = GetCurrentLabelValues(userID);

            return Observable.Merge(fromCache, fromServer);
        }

        private IObservable<ProfileLabelValue[]> GetCachedLabelValues(Guid userID) {
            // Reads only what is stored locally, with no server call, so it can come back before
            // the refresh.
            return Database.Read(db => db.ProfileLabelValues.Where(x => x.UserID == userID)).ToArray();
        }

        private IObservable<ProfileLabelValue[]> GetCurrentLabelValues(Guid userID) {
            // The server is asked for changes since the user's newest stored value, or since null
            // when the user has none. Those changes are applied in one write, and the write
            // returns the user's full value set.
            return _getCurrentLabelValuesCache.Lookup(userID, () => Database.Read(db => db.ProfileLabelValues.Where(x => x.UserID == userID).OrderByDescending(x => x.LastModified).FirstOrDefault())
                                                          .Select(x => x?.LastModified)
                                                          .ContinueWith(lastModified => ProfileLabelWebService.GetProfileLabelValues(userID, lastModified))
                                                          .ContinueWith(list => Database.Write(db => {
                                                              // A null list from the server is skipped, so the
                                                              // write still returns the stored rows unchanged.
                                                              list?.ForEach(dto => {
                                                                  ProfileLabelValue dbItem = db.ProfileLabelValues.SingleOrDefault(x => x.UserID == userID && x.ProfileLabelID == dto.ProfileLabelID);
                                                                  // A null Value from the server means the value is
                                                                  // gone, so any stored row for that user and label is
                                                                  // removed rather than kept blank.
                                                                  if(dto.Value == null) {
                                                                      if(dbItem != null)
                                                                          db.Remove(dbItem);
                                                                  } else {
                                                                      // A row that isn't stored yet gets the key
                                                                      // "{userID}_{labelID}". For example, label "age" for
                                                                      // user G gets "G_age", one row per user and label.
                                                                      dbItem = dbItem ?? new ProfileLabelValue {
                                                                                               ProfileLabelValueID = string.Format("{0}_{1}", userID, dto.ProfileLabelID),
                                                                                               UserID = userID,
                                                                                               ProfileLabelID = dto.ProfileLabelID
                                                                                           };
                                                                      // The server's LastModified is copied as-is, so the
                                                                      // next refresh asks only for changes after it.
                                                                      dbItem.Value = dto.Value;
                                                                      dbItem.LastModified = dto.LastModified;

                                                                      db.Add(dbItem);
                                                                  }
                                                              });

                                                              // This runs after every DTO is applied, so the
                                                              // result includes rows that were just added and
                                                              // leaves out rows that were just removed.
                                                              return db.ProfileLabelValues.Where(x => x.UserID == userID).ToArray();
                                                          })));
        }

        /// <summary>
        /// Returns null in the stream when no permission is stored for that category and label, and
        /// SingleOrDefault throws if more than one is stored.
        /// </summary>
        public IObservable<ProfileLabelPermission> GetProfileLabelPermission(ContactCategoryType categoryType, string profileLabelID) {
            return Database.Read(db => db.ProfileLabelPermissions.SingleOrDefault(x => x.ContactCategory == categoryType && x.ProfileLabelID == profileLabelID));
        }

        /// <summary>
        /// Always writes for the local user: an existing row is updated, or a new one is created
        /// under the key from ProfileLabelValue.CreateKey.
        /// </summary>
        public void SetProfileLabelValue(string profileLabelID, string value) {
            Database.Write(
                    db => {
                        string profileLabelValueID = ProfileLabelValue.CreateKey(UserService.LocalUserID, profileLabelID);
                        ProfileLabelValue profileLabelValue = db.ProfileLabelValues
                                                           .FindOrAdd(profileLabelValueID,
                                                               () => new ProfileLabelValue() {
                                                                   ProfileLabelValueID = profileLabelValueID,
                                                                   UserID = UserService.LocalUserID,
                                                                   ProfileLabelID = profileLabelID
                                                               });

                        profileLabelValue.Value = value;
                        // The local time stamp marks this edit as newer than what the server last
                        // sent.
                        profileLabelValue.LastModified = DateTime.UtcNow;
                    }).Subscribe(_ => SyncProfileLabel(profileLabelID));
        }

        /// <summary>
        /// Permissions are keyed by label and contact category only, with no user ID, so a second
        /// call with the same label and category overwrites the first.
        /// </summary>
        public void SetProfileLabelPermission(string profileLabelID, ContactCategoryType categoryType, ProfileLabelPermissionType permissionType) {
            Database.Write(
                    db => {
                        string profileLabelPermissionID = ProfileLabelPermission.CreateKey(profileLabelID, categoryType);
                        ProfileLabelPermission profileLabelPermission = db.ProfileLabelPermissions
                                                                .FindOrAdd(profileLabelPermissionID,
                                                                    () => new ProfileLabelPermission {
                                                                        ProfileLabelPermissionID = profileLabelPermissionID,
                                                                        ProfileLabelID = profileLabelID,
                                                                        ContactCategory = categoryType
                                                                    });

                        profileLabelPermission.Permission = permissionType;
                        profileLabelPermission.LastModified = DateTime.UtcNow;
                    })
                    .Subscribe(_ => SyncProfileLabel(profileLabelID));
        }
    }
}
