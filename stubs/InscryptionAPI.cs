// Stand-in for InscryptionAPI, the modding library (not served here): a small working
// replacement with the members the plug-in calls and what joins them to the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiskCardGame;
using UnityEngine;

namespace InscryptionAPI.Guid
{
    public static class GuidManager
    {
        static readonly Dictionary<(Type, string, string), int> values = [];

        // One stable value per guid and name, past the enum's own values.
        public static T GetEnumValue<T>(string guid, string value) where T : Enum
        {
            if (!values.TryGetValue((typeof(T), guid, value), out int number))
            {
                number = Enum.GetValues(typeof(T)).Cast<int>().Max() + 1 + values.Keys.Count(key => key.Item1 == typeof(T));
                values[(typeof(T), guid, value)] = number;
            }
            return (T)Enum.ToObject(typeof(T), number);
        }
    }
}

namespace InscryptionAPI.Card
{
    public static class CardManager
    {
        public static readonly List<CardInfo> BaseGameCards = [.. new[]
        {
            "Squirrel", "AquaSquirrel", "Cat", "Bullfrog", "Tadpole", "Kraken", "Shark", "Snelk", "Snelk_Neck",
            "SkeletonPirate", "SkeletonParrot", "Beaver", "FieldMouse", "Mole", "MoleMan", "MoleSeaman", "PackRat",
            "Porcupine", "Rabbit", "Warren", "SquirrelBall", "Amalgam", "Geck",
        }.Select(name => new CardInfo { name = name })];
    }

    public static class CardExtensions
    {
        public static CardInfo CardByName(this IEnumerable<CardInfo> cards, string name) => cards.FirstOrDefault(card => card.name == name);

        public static CardInfo AddTribes(this CardInfo card, params Tribe[] tribes)
        {
            card.tribes.AddRange(tribes.Except(card.tribes));
            return card;
        }

        public static CardInfo AddAbilities(this CardInfo card, params Ability[] abilities)
        {
            card.abilities.AddRange(abilities);
            return card;
        }
    }

    public static class TribeManager
    {
        public record TribeInfo(Tribe tribe, string name, Texture2D icon);

        public static readonly List<TribeInfo> NewTribes = [];

        public static Tribe Add(string guid, string name, Texture2D tribeIcon)
        {
            Tribe tribe = Guid.GuidManager.GetEnumValue<Tribe>(guid, name);
            NewTribes.Add(new TribeInfo(tribe, name, tribeIcon));
            return tribe;
        }
    }
}

namespace InscryptionAPI.Helpers
{
    public static class AssetBundleHelper
    {
        // The bundle is a text file, a model a line: its name, then the names of its children.
        // Each object has a renderer.
        public static bool TryGet(string bundlePath, string prefabName, out GameObject prefab)
        {
            prefab = null;
            string[] names = File.Exists(bundlePath)
                ? File.ReadLines(bundlePath).Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).FirstOrDefault(model => model.FirstOrDefault() == prefabName)
                : null;
            if (names == null)
                return false;
            prefab = Rendered(names[0]);
            prefab.children.AddRange(names.Skip(1).Select(Rendered));
            return true;
        }

        static GameObject Rendered(string name)
        {
            GameObject gameObject = new GameObject(name);
            gameObject.AddComponent<Renderer>();
            return gameObject;
        }
    }
}

namespace InscryptionAPI.Helpers.Extensions
{
    public static class GameObjectExtensions
    {
        // a child of that name, searched through the whole hierarchy
        public static GameObject FindChild(this GameObject parent, string name)
        {
            foreach (GameObject child in parent.children)
            {
                GameObject found = child.name == name ? child : child.FindChild(name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}

namespace InscryptionAPI.Totems
{
    public static class TotemManager
    {
        // Records the tribe's model and piece; the game builds the tribe's totem top from them.
        public static void NewTopPiece<T>(string name, string guid, Tribe tribe, GameObject prefab) where T : CompositeTotemPiece
            => Totem.topPieces[tribe] = (prefab, typeof(T));
    }
}
