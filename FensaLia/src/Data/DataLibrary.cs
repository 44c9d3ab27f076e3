/*
 * Holds the game's static definition tables, which Setup fills from XML definition files and from
 * an image asset map loaded through VersionControl. Setup replaces every collection, so it must
 * run before any lookup, and calling it again discards what was loaded before. Characters,
 * enemies, static objects and misc entries share one table keyed by short type code, while items,
 * tiles, projectiles and challenges each get their own. Inserts use TryAdd, so when two entries
 * share a key the first one loaded is kept and later ones are dropped without error.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Main;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static System.Net.Mime.MediaTypeNames;
using Microsoft.Xna.Framework.Audio;

namespace FensaLia.Data
{
    public class DataLibrary
    {
        /// <summary>
        /// Characters, enemies, static objects and misc entries all land in this one table, so
        /// their type codes must not overlap across those files.
        /// </summary>
        public static ConcurrentDictionary<short, ObjStruct> objects;
        /// <summary>
        /// Projectiles are keyed by their Id string rather than by their type code.
        /// </summary>
        public static ConcurrentDictionary<string, ProjStruct> projectilesId;
        public static ConcurrentDictionary<short, ItemStruct> items;
        public static ConcurrentDictionary<string, ItemStruct> itemsId;
        public static ConcurrentDictionary<short, TileStruct> tiles;
        public static ConcurrentList<CharacterStruct> characters;
        public static ConcurrentDictionary<byte, ChallengeStruct> challenges;
        public static ConcurrentList<ChallengeGroup> challengeGroups;
        /// <summary>
        /// Total number of tiers across all loaded challenges, summed in Setup.
        /// </summary>
        public static int challengeCount;

        public static Dictionary<string, Main.AssetInfo> assets;

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown type instead of returning null.
        /// </summary>
        public static ObjStruct getObject(short type)
        {
            return DataLibrary.objects[type];
        }

        /// <summary>
        /// Returns the item as its ObjStruct base. Code -1 resolves to the blank item added in
        /// Setup, unless an XML entry already took -1.
        /// </summary>
        public static ObjStruct getItem(short type)
        {
            return DataLibrary.items[type];
        }

        public static ObjStruct getTile(short type)
        {
            return DataLibrary.tiles[type];
        }

        public static void Setup()
        {
            DataLibrary.objects = new ConcurrentDictionary<short, ObjStruct>();
            DataLibrary.projectilesId = new ConcurrentDictionary<string, ProjStruct>();
            DataLibrary.items = new ConcurrentDictionary<short, ItemStruct>();
            DataLibrary.itemsId = new ConcurrentDictionary<string, ItemStruct>();
            DataLibrary.tiles = new ConcurrentDictionary<short, TileStruct>();
            DataLibrary.characters = new ConcurrentList<CharacterStruct>();
            DataLibrary.challenges = new ConcurrentDictionary<byte, ChallengeStruct>();
            DataLibrary.challengeGroups = new ConcurrentList<ChallengeGroup>();
            DataLibrary.assets = VersionControl.LoadImages();
            foreach (KeyValuePair<short, ObjStruct> character in VersionControl.LoadXml("Characters.xml").ToArray())
            {
                DataLibrary.objects.TryAdd(character.Key, character.Value);
                // Playable characters go into objects and are also appended to characters, in load
                // order.
                if(character.Value is CharacterStruct)
                    DataLibrary.characters.Add(character.Value as CharacterStruct);
            }
            foreach (KeyValuePair<short, ObjStruct> enemy in VersionControl.LoadXml("Enemies.xml").ToArray())
            {
                DataLibrary.objects.TryAdd(enemy.Key, enemy.Value);
            }
            foreach (KeyValuePair<short, ObjStruct> staticObject in VersionControl.LoadXml("StaticObjects.xml").ToArray())
            {
                DataLibrary.objects.TryAdd(staticObject.Key, staticObject.Value);
            }
            foreach (KeyValuePair<short, ObjStruct> projectile in VersionControl.LoadXml("Projectiles.xml").ToArray())
            {
                // The as cast yields null for an entry that is not a ProjStruct, so that entry is
                // stored with a null value.
                DataLibrary.projectilesId.TryAdd(projectile.Value.Id, projectile.Value as ProjStruct);
            }
            foreach (KeyValuePair<short, ObjStruct> misc in VersionControl.LoadXml("Misc.xml").ToArray())
            {
                DataLibrary.objects.TryAdd(misc.Key, misc.Value);
            }
            foreach (KeyValuePair<short, ObjStruct> item in VersionControl.LoadXml("Items.xml").ToArray())
            {
                DataLibrary.items.TryAdd(item.Key, item.Value as ItemStruct);
            }
            foreach (KeyValuePair<short, ObjStruct> skin in VersionControl.LoadXml("Skins.xml").ToArray())
            {
                DataLibrary.items.TryAdd(skin.Key, skin.Value as ItemStruct);
            }
            foreach (KeyValuePair<short, ObjStruct> pet in VersionControl.LoadXml("Pets.xml").ToArray())
            {
                DataLibrary.items.TryAdd(pet.Key, pet.Value as ItemStruct);
            }
            foreach (KeyValuePair<short, ObjStruct> box in VersionControl.LoadXml("MysteryBoxes.xml").ToArray())
            {
                DataLibrary.items.TryAdd(box.Key, box.Value as ItemStruct);
            }
            foreach (KeyValuePair<short, ObjStruct> textile in VersionControl.LoadXml("Textiles.xml").ToArray())
            {
                DataLibrary.items.TryAdd(textile.Key, textile.Value as ItemStruct);
            }
            // This is added after every item file, so the blank entry is kept only if none of
            // those files used key -1.
            DataLibrary.items.TryAdd(-1, ItemStruct.Blank());
            foreach (KeyValuePair<short, ObjStruct> tile in VersionControl.LoadXml("Tiles.xml").ToArray())
            {
                DataLibrary.tiles.TryAdd(tile.Key, tile.Value as TileStruct);
            }
            // Reset here so the count reflects only the challenges loaded by this call.
            DataLibrary.challengeCount = 0;
            foreach (ChallengeGroup group in VersionControl.LoadChallenges("Challenges.xml"))
            {
                DataLibrary.challengeGroups.Add(group);
                foreach (KeyValuePair<byte, ChallengeStruct> challenge in group.Challenges)
                {
                    // For example, two challenges with 3 and 5 tiers add 8. The sum is taken
                    // before TryAdd, so a challenge whose key is already present still adds its
                    // tiers even though it is not stored.
                    DataLibrary.challengeCount += challenge.Value.Tiers;
                    DataLibrary.challenges.TryAdd(challenge.Key, challenge.Value);
                }
            }
        }
    }
}
