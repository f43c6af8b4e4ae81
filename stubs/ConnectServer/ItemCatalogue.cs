// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the seeded catalogue of
// item definitions, one for each item whose desk object the client's code shows, with the unlock code that grants it.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Connect.Shared.ProtoMessages.Items;

namespace ConnectServer
{
    /// <summary>The items a user can own. An unlock code (8 characters, any case) grants one stack of its item; the image of
    /// every item is the blank placeholder static/Items/Item.png, served by api/File under the item's ImageFileID.</summary>
    static class ItemCatalogue
    {
        public class Item
        {
            public Guid ID, ImageFileID;
            public string Name, Description, UnlockCode;
            public ItemRarity Rarity;
        }

        public static readonly Lazy<byte[]> Image = new Lazy<byte[]>(() => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "static/Items/Item.png")));

        public static readonly Item[] Items =
        {
            New("91f91122-7141-11e7-8cf7-a6006ad3dba0", "ConnectFour", "The Connect Four game: invite a chat partner with the dice.", ItemRarity.Common, "CONNECT4"),
            New("91f91258-7141-11e7-8cf7-a6006ad3dba0", "WeatherDevice", "A weather station for the desk.", ItemRarity.Rare, "WEATHER1"),
            New("91f91906-7141-11e7-8cf7-a6006ad3dba0", "SteelWatch", "A steel wrist watch that shows the time of day.", ItemRarity.Unusual, "WATCHSTL"),
            New("91f919e2-7141-11e7-8cf7-a6006ad3dba0", "GoldWatch", "A golden wrist watch that shows the time of day.", ItemRarity.Legendary, "WATCHGLD"),
            New("91f9180c-7141-11e7-8cf7-a6006ad3dba0", "Locket", "A locket that lies on the desk.", ItemRarity.EpicRare, "LOCKET01"),
            New("91f9135c-7141-11e7-8cf7-a6006ad3dba0", "Roses", "A bunch of roses in a vase.", ItemRarity.Rare, "ROSES001"),
            New("91f9033a-7141-11e7-8cf7-a6006ad3dba0", "YellowDuckling", "A yellow duckling that lives on the desk.", ItemRarity.Common, "DUCKYLLW"),
            New("91f90ccc-7141-11e7-8cf7-a6006ad3dba0", "GrayDuckling", "A gray duckling that lives on the desk.", ItemRarity.Unusual, "DUCKGRAY"),
            New("91f90f24-7141-11e7-8cf7-a6006ad3dba0", "TigerDuckling", "A striped duckling that lives on the desk.", ItemRarity.Rare, "DUCKTIGR"),
            New("91f9103c-7141-11e7-8cf7-a6006ad3dba0", "BlackDuckling", "A black duckling that lives on the desk.", ItemRarity.UltraRare, "DUCKBLCK"),
            New("e5eb9f12-7145-11e7-8cf7-a6006ad3dba0", "RadioactiveDuckling", "A glowing duckling that lives on the desk.", ItemRarity.MysticRare, "DUCKGLOW"),
            New("91f9233b-7141-11e7-8cf7-a6006ad3dba0", "YellowTigerDuckling", "A yellow striped duckling that lives on the desk.", ItemRarity.EpicRare, "DUCKYTGR"),
            New("91f9233c-7141-11e7-8cf7-a6006ad3dba0", "WhiteDuckling", "A white duckling that lives on the desk.", ItemRarity.Unique, "DUCKWHTE"),
        };

        /// <summary>The item an unlock code grants, or null.</summary>
        public static Item ByUnlockCode(string code) =>
            Items.FirstOrDefault(item => string.Equals(item.UnlockCode, code?.Trim(), StringComparison.OrdinalIgnoreCase));

        static Item New(string id, string name, string description, ItemRarity rarity, string unlockCode) => new Item
        {
            ID = new Guid(id),
            ImageFileID = new Guid(MD5.HashData(Encoding.UTF8.GetBytes("item image " + name))),
            Name = name,
            Description = description,
            Rarity = rarity,
            UnlockCode = unlockCode,
        };
    }
}
