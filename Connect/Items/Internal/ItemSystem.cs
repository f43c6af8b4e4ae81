/*
 * Keeps the local item database in step with the server and publishes owned items as ItemInfo
 * arrays. Requests go to the server-side actor of the same name, with this actor's own PID as the
 * reply address. The three handlers registered in SetupContext write each response into the
 * database and then rebuild OwnedItems. After login, Initialize asks the server for a restore and
 * publishes what is already stored. Activation changes made on an ItemInfo are written back to its
 * stored stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Actors;
using static Connect.Actors.Extensions;
using Connect.Common.Interfaces;
using Connect.Files;
using Connect.GUISupport;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages;
using static Connect.Shared.ProtoMessages.Extensions;
using Connect.Shared.ProtoMessages.Items;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using ModestTree;
using UniRx;
using UnityEngine;
using Zenject;
using ItemDefinition = Connect.Shared.ProtoMessages.Items.ItemDefinition;
using ItemDefinitionEntity = Connect.Persistence.Entities.ItemDefinition;
using ItemStack = Connect.Shared.ProtoMessages.Items.ItemStack;

namespace Connect.Items.Internal {
	
	internal class ItemSystem : IAutoSpawnActor, IInitializePostLogin {

		[Inject] private IFileService FileService;
		
		public float delayBeforeExecute = 1;
		
		public ReactiveProperty<ItemInfo[]> OwnedItems { get; } =
			new ReactiveProperty<ItemInfo[]>(new ItemInfo[0]);

		/// <summary>
		/// Carries each probe response's item definition ID, or null when the server names no
		/// unlockable item.
		/// </summary>
		private readonly Subject<Guid?> UnlockCodeItemDefinition = new Subject<Guid?>();

		private float delayTimer = 0f;

		public IObservable<string> ProbeUnlockCode(string unlockCode) {
			Server.Request(new ProbeUnlockCodeRequest {UnlockCode = unlockCode}, this.Self());

			// Takes the first probe response that arrives after subscribing and maps its ID to the
			// stored definition name. It yields null when no ID came back.
			return UnlockCodeItemDefinition.First().Then(id => {
				if (!id.HasValue) {
					return Observable.Return<string>(null);
				}
				return Database.Get<ItemDefinitionEntity>(id.Value).Select(def => def.Name);
			});
		}

		public void ApplyUnlockCode(string unlockCode) {
			Server.Request(new UnlockItemRequest {UnlockCode = unlockCode}, this.Self());
		}

		[Obsolete("Use TutorialFulfilled")]
		public void TutorialFinished() {
			Server.Tell(new TutorialsState {Finished = true});
		}

		public void TutorialFulfilled(string tutorialName) {
			Server.Tell(new TutorialsState {Finished = false, TutorialName = tutorialName});
		}

		public void Initialize() {
			SyncWithServer();
			UpdateOwnedItems();
		}

		public string ActorName => "ItemSystem";

		public void SetupContext(IActorContext ctx) {
			ctx.Handle<RestoreItemsResponse>(Process);
			ctx.Handle<ProbeUnlockCodeResponse>(Process);
			ctx.Handle<UnlockItemResponse>(Process);
		}

		private void Process(RestoreItemsResponse m) {
			// Definitions are stored before stacks, and the owned list is rebuilt last, because
			// UpdateOwnedItems looks up each stack's definition by ID.
			m.ItemDefinitions.ForEach(def => AddOrUpdateItemDefinition(def, m.UpdatedAt));
			m.ItemStacks.ForEach(AddOrUpdateItemStack);
			UpdateOwnedItems();
		}

		private void Process(ProbeUnlockCodeResponse m) {
			UnlockCodeItemDefinition.OnNext(m.UnlockableItemId.ToGuidMaybe());
		}

		private void Process(UnlockItemResponse m) {
			m.UnlockedItemStacks.ForEach(AddOrUpdateItemStack);
			UpdateOwnedItems();
		}

		private PID Server => PID.Server(ActorName);
		
		/// <summary>
		/// Upserts by ID: an unknown definition is inserted first, then every field is overwritten
		/// from the message and stamped with the response's UpdatedAt.
		/// </summary>
		private void AddOrUpdateItemDefinition(ItemDefinition def, DateTime lastModified) {
			Database.Alter(db => {
				var id = def.Id.ToGuid();
				var definition = db.ItemDefinitions.Find(id);
				if (definition == null) {
					definition = new ItemDefinitionEntity {ItemDefinitionID = id};
					db.Add(definition);
				}
				definition.Name = def.Name;
				definition.Description = def.Description;
				definition.ImageFileID = def.ImageFileId.ToGuid();
				definition.Rarity = def.Rarity;
				definition.LastModified = lastModified;
				definition.NumberOfItemsGlobally = def.NumberOfItemsGlobally;
			});
		}

		/// <summary>
		/// New stacks start activated. Existing stacks keep their stored IsActivated, because only
		/// the definition, count and custom data are overwritten.
		/// </summary>
		private void AddOrUpdateItemStack(ItemStack stack) {
			Database.Alter(db => {
				var id = stack.ItemStackId.ToGuid();
				var entry = db.ItemStacks.Find(id);
				if (entry == null) {
					entry = new Persistence.Entities.ItemStack {
						ItemStackID = id,
						IsActivated = true
					};
					db.Add(entry);
				}
				entry.ItemDefinitionID = stack.ItemDefinitionId.ToGuid();
				entry.Count = stack.Count;
				entry.CustomData = stack.CustomData.ToByteArray();
			});
		}

		/// <summary>
		/// The newest stored LastModified is read but not placed into the RestoreItemsRequest,
		/// which is sent with no fields set once that read completes.
		/// </summary>
		private void SyncWithServer() {
			Database.Read(db => db.ItemDefinitions
					.OrderByDescending(def => def.LastModified)
					.FirstOrDefault()?.LastModified
				)
				.Select(lastModified => new RestoreItemsRequest())
				.Subscribe(m => Server.Request(m, this.Self()));
		}

		private void UpdateOwnedItems() {
			if (Application.isMobilePlatform) {
				Database.Read(db => {
					var defs = db.ItemDefinitions.ToDictionary(def => def.ItemDefinitionID, def => def);
					// Pairs each stack with its definition through a dictionary lookup, so a stack
					// whose definition is not stored makes this read throw.
					return db.ItemStacks
						.Select(stack => new {Stack = stack, Definition = defs[stack.ItemDefinitionID]})
						.ToArray();
				}).SelectEach(t => CreateItemInfo(t.Definition, t.Stack)).Subscribe(OwnedItems);
			} else {
				// Same query as the mobile branch, except that a null observable from
				// Database.Read skips the publish through the null-conditional calls.
				Database.Read(db => {
						var defs = db.ItemDefinitions.ToDictionary(def => def.ItemDefinitionID, def => def);
						return db.ItemStacks
							.Select(stack => new {Stack = stack, Definition = defs[stack.ItemDefinitionID]})
							.ToArray();
					})
					?.SelectEach(t => CreateItemInfo(t.Definition, t.Stack))
					?.Subscribe(OwnedItems);
			}
		}

		private ItemInfo CreateItemInfo(
			ItemDefinitionEntity def,
			Persistence.Entities.ItemStack stack
		) {
			var activatedProperty = new ReactiveProperty<bool>(stack.IsActivated);
			
			// Skip(1) ignores the initial value, so only later toggles are written to the stored
			// stack, found again by its ID.
			activatedProperty.Skip(1).Subscribe(isActivated => {
				Database.Alter(db => {
					db.ItemStacks.Find(stack.ItemStackID).IsActivated = isActivated;
				});
			});
			
			// Name and description are translation keys built from the definition name; a
			// definition named Sword gives "ItemName.Sword" and "ItemDescription.Sword".
			return new ItemInfo(
				def.ItemDefinitionID,
				("ItemName." + def.Name).tr(),
				("ItemDescription." + def.Name).tr(),
				TextureUtils.LoadScaledFromURL(FileService.GetURL(def.ImageFileID)),
				def.Rarity,
				def.NumberOfItemsGlobally,
				stack.ItemStackID,
				activatedProperty
			);
		}
	}
}
