// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the ItemSystem actor,
// the items each user owns over the catalogue of ItemCatalogue.cs, unlock codes and the tutorial states users report.
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.ServerProxy._Generated.DTOs;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Items;
using Google.Protobuf;

namespace ConnectServer
{
    partial class User
    {
        /// <summary>The item stacks this user owns, at most one per item definition.</summary>
        public readonly List<ItemStack> ItemStacks = new List<ItemStack>();
        public readonly HashSet<string> FulfilledTutorials = new HashSet<string>();
        public bool TutorialsFinished;
    }

    partial class ActorHub
    {
        /// <summary>RestoreItemsRequest: the whole catalogue (its images become files api/File serves) and the sender's stacks. ProbeUnlockCodeRequest: the item a code
        /// grants (unset for a wrong code). UnlockItemRequest: adds one to the sender's stack of that item (a new stack for
        /// an item not owned yet) and answers that stack; nothing for a wrong code. TutorialsState is recorded.</summary>
        IMessage ItemSystem(User from, IMessage message)
        {
            switch (message)
            {
                case RestoreItemsRequest _:
                    foreach (var known in ItemCatalogue.Items)
                        _state.Files.TryAdd(known.ImageFileID, new FileDTOD { FileName = known.Name + ".png", Content = ItemCatalogue.Image.Value });
                    var restored = new RestoreItemsResponse { UpdatedAt = DateTime.UtcNow };
                    restored.ItemDefinitions.AddRange(ItemCatalogue.Items.Select(ItemDefinition));
                    restored.ItemStacks.AddRange(from.ItemStacks.Select(stack => stack.Clone()));
                    _state.Console.WriteLine("ItemSystem: {0} item definitions and {1} stacks for user {2}",
                        restored.ItemDefinitions.Count, restored.ItemStacks.Count, from.ID);
                    return restored;
                case ProbeUnlockCodeRequest probe:
                    var probed = ItemCatalogue.ByUnlockCode(probe.UnlockCode);
                    _state.Console.WriteLine("ItemSystem: unlock code {0} probed by user {1}: {2}", probe.UnlockCode, from.ID, probed?.Name ?? "no item");
                    return new ProbeUnlockCodeResponse { UnlockableItemId = probed?.ID.ToUUID() };
                case UnlockItemRequest unlock:
                    var unlocked = new UnlockItemResponse();
                    var item = ItemCatalogue.ByUnlockCode(unlock.UnlockCode);
                    if (item != null)
                    {
                        var stack = from.ItemStacks.FirstOrDefault(s => s.ItemDefinitionId.ToGuid() == item.ID);
                        if (stack == null)
                            from.ItemStacks.Add(stack = new ItemStack { ItemStackId = Guid.NewGuid().ToUUID(), ItemDefinitionId = item.ID.ToUUID() });
                        stack.Count++;
                        unlocked.UnlockedItemStacks.Add(stack.Clone());
                    }
                    _state.Console.WriteLine("ItemSystem: unlock code {0} redeemed by user {1}: {2}", unlock.UnlockCode, from.ID, item?.Name ?? "no item");
                    return unlocked;
                case TutorialsState tutorials:
                    if (tutorials.Finished) from.TutorialsFinished = true;
                    else from.FulfilledTutorials.Add(tutorials.TutorialName);
                    _state.Console.WriteLine("ItemSystem: user {0} {1}", from.ID, tutorials.Finished ? "finished the tutorials" : "reached tutorial " + tutorials.TutorialName);
                    return null;
                default:
                    _state.Console.WriteLine("No server actor answers {0} to ItemSystem", message.Descriptor.FullName);
                    return null;
            }
        }

        /// <summary>A catalogue item as the client stores it; the global number is how many of it all users own.</summary>
        ItemDefinition ItemDefinition(ItemCatalogue.Item item) => new ItemDefinition
        {
            Id = item.ID.ToUUID(),
            Name = item.Name,
            Description = item.Description,
            ImageFileId = item.ImageFileID.ToUUID(),
            Rarity = item.Rarity,
            NumberOfItemsGlobally = _state.Users.SelectMany(u => u.ItemStacks)
                .Where(s => s.ItemDefinitionId.ToGuid() == item.ID).Sum(s => s.Count).ToString(),
        };
    }
}
