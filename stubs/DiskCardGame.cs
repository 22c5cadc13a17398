// Stand-in for DiskCardGame, the card game itself (a host, not served here): the types the plug-in
// names, the save and run state the totem node reads, the data of a handful of abilities, and the
// building of totem tops.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DiskCardGame
{
    public enum Tribe { None, Squirrel, Bird, Canine, Hooved, Reptile, Insect }

    public enum Ability { None, Flying, Sharp, Deathtouch, Submerge, TriStrike, Evolve, Transformer }

    public enum AbilityMetaCategory { Part1Modular }

    public enum MechanicsConcept { Totems }

    public enum StoryEvent { SquirrelHeadDiscovered }

    public enum TotemEffect { Ability }

    public class CardInfo
    {
        public string name;
        public List<Tribe> tribes = [];
        public List<Ability> abilities = [];
        public int baseAttack, baseHealth;
    }

    public class AbilityInfo(int powerLevel, params AbilityMetaCategory[] metaCategories)
    {
        public int powerLevel = powerLevel;
        public List<AbilityMetaCategory> metaCategories = [.. metaCategories];
    }

    public static class AbilitiesUtil
    {
        static readonly Dictionary<Ability, AbilityInfo> infos = new()
        {
            [Ability.Flying] = new(4, AbilityMetaCategory.Part1Modular),
            [Ability.Sharp] = new(2, AbilityMetaCategory.Part1Modular),
            [Ability.Deathtouch] = new(6, AbilityMetaCategory.Part1Modular),
            [Ability.Submerge] = new(1, AbilityMetaCategory.Part1Modular),
            [Ability.Evolve] = new(0, AbilityMetaCategory.Part1Modular),
            [Ability.TriStrike] = new(5),
            [Ability.Transformer] = new(3),
        };

        public static AbilityInfo GetInfo(Ability ability) => infos[ability];
    }

    public class ProgressionData
    {
        public static ProgressionData Data = new();
        public List<Ability> learnedAbilities = [];
        public List<MechanicsConcept> learnedMechanics = [];

        public static bool LearnedMechanic(MechanicsConcept mechanic) => Data.learnedMechanics.Contains(mechanic);
    }

    public static class StoryEventsData
    {
        public static HashSet<StoryEvent> completedEvents = [];

        public static bool EventCompleted(StoryEvent storyEvent) => completedEvents.Contains(storyEvent);
    }

    public class RunState
    {
        public static RunState Run = new();
        public List<Tribe> totemTops = [];
        public List<Ability> totemBottoms = [];
    }

    public static class SeededRandom
    {
        // The same seed gives the same roll; max is exclusive.
        public static int Range(int min, int max, int seed) => new System.Random(seed).Next(min, max);
    }

    public class ItemData { }

    public class TotemTopData : ItemData
    {
        public TriggerCardPrerequisites prerequisites;

        public class TriggerCardPrerequisites
        {
            public Tribe tribe;
        }
    }

    public class TotemBottomData : ItemData
    {
        public TotemEffect effect;
        public EffectParameters effectParams;

        public class EffectParameters
        {
            public Ability ability;
        }
    }

    public static class TotemsUtil
    {
        // top, bottom, top, ... and then what is left of the longer list
        public static List<ItemData> AlternateTopsAndBottoms(List<ItemData> tops, List<ItemData> bottoms)
        {
            List<ItemData> items = [];
            for (int i = 0; i < Math.Max(tops.Count, bottoms.Count); i++)
            {
                if (i < tops.Count)
                    items.Add(tops[i]);
                if (i < bottoms.Count)
                    items.Add(bottoms[i]);
            }
            return items;
        }
    }

    public class BuildTotemNodeData { }

    public class BuildTotemSequencer
    {
        // The game's own choices, which the plug-in's Harmony prefix takes over.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ItemData> GenerateTotemChoices(BuildTotemNodeData nodeData, int randomSeed) => [];
    }

    public class CompositeTotemPiece : MonoBehaviour
    {
        // the renderer that glows
        public Renderer emissiveRenderer;

        public virtual void SetData(ItemData data) => emissiveRenderer = GetComponent<Renderer>();
    }

    public static class Totem
    {
        // The model and piece of each tribe's top; the modding library fills it.
        public static readonly Dictionary<Tribe, (GameObject model, Type piece)> topPieces = [];

        // A copy of the tribe's model with its piece added, then set to the top's data.
        public static CompositeTotemPiece BuildTop(TotemTopData data)
        {
            (GameObject model, Type piece) = topPieces[data.prerequisites.tribe];
            CompositeTotemPiece top = (CompositeTotemPiece)GameObject.Instantiate(model).AddComponent(piece);
            top.SetData(data);
            return top;
        }
    }
}
