/*
 * Registers four extra tribes and, depending on two config switches, adds them to vanilla cards.
 * Each tribe gets a totem top model from the custom_totems asset bundle beside the DLL and an icon
 * from its Artwork folder. Awake does the setup in a fixed order: Harmony patches, the DLL path,
 * tribe registration, config binding, then card tagging. A Harmony prefix replaces the game's
 * totem choice generator so the new tribes can be offered, and it leaves out tribes the run
 * already has as tops. The static tribe fields and Directory are shared by every one of these
 * steps.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using DiskCardGame;
using HarmonyLib;
using InscryptionAPI.Card;
using InscryptionAPI.Guid;
using InscryptionAPI.Helpers;
using InscryptionAPI.Totems;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static DiskCardGame.BuildTotemSequencer;

namespace BundleOfTotems
{
    /// <summary>
    /// The HarmonyPatch attribute on the class lets PatchAll find the prefix method below. The hard
    /// dependency makes BepInEx load the Inscryption API first, which supplies TribeManager,
    /// TotemManager and CardManager.
    /// </summary>
    [HarmonyPatch]
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency("cyantist.inscryption.api", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// This is both the Harmony id and the GUID the tribes and totem tops are registered under.
        /// AddDevStuff uses it to look a tribe up again, so changing it changes those ids.
        /// </summary>
        public const string PluginGuid = "Brambleton.BOT";
        private const string PluginName = "Bundle Of Totems";
        private const string PluginVersion = "1.0.0";

        // these are used to grab the DLL's path to help grab the mod's directory later on
        public static string Directory;

        /// <summary>
        /// Set in Awake so static code elsewhere can log through this plugin's logger.
        /// </summary>
        internal static ManualLogSource Log;

        // tribes
        public static Tribe FelineTribe;
        public static Tribe AquaticTribe;
        public static Tribe UndeadTribe;
        public static Tribe RodentTribe;

        // config
        public static ConfigEntry<bool> configAddTribesToVanillaCards;
        public static ConfigEntry<bool> configAddRodentTribeToSquirrels;

        /// <summary>
        /// Order matters here. Directory must be set before GetTexture reads artwork, and the
        /// tribes must be registered before the config-driven tagging uses the tribe fields.
        /// </summary>
        public void Awake()
        {
            Logger.LogInfo("Loaded Bundle Of Totems!");
            Log = Logger;

            // this loads all patches inside the DLL with the HarmonyPatch attribute
            Harmony harmony = new Harmony(PluginGuid);
            // Applies GenerateTotemChoicesPatch from this class.
            harmony.PatchAll();

            // this gets the path of the dll, the directory it's in is taken from it later on
            Directory = Info.Location;

            // now putting the registry functions inside here, this means if it can'r find the totem model it cancels the whole tribe
            // easy check for if the file is missing or inaccessible

            if (AssetBundleHelper.TryGet(Path.Combine(Path.GetDirectoryName(Directory), "custom_totems"), "cat", out GameObject catKit))
            {
                // The tribe and its totem top are registered only when the cat model is found in
                // the bundle; otherwise FelineTribe keeps its default value.
                FelineTribe = TribeManager.Add(PluginGuid, "feline", GetTexture("feline_tribe"));
                // The totem subclass given here decides how the model's eye renderer is found.
                TotemManager.NewTopPiece<CatTotem>("feline_totem", PluginGuid, FelineTribe, catKit);
            }

            // The other three tribes follow the same pattern, each with its own model name, icon
            // and totem subclass.
            if (AssetBundleHelper.TryGet(Path.Combine(Path.GetDirectoryName(Directory), "custom_totems"), "fish", out GameObject fishKit))
            {
                AquaticTribe = TribeManager.Add(PluginGuid, "aquatic", GetTexture("aquatic_tribe"));
                TotemManager.NewTopPiece<FishTotem>("aquatic_totem", PluginGuid, AquaticTribe, fishKit);
            }

            if (AssetBundleHelper.TryGet(Path.Combine(Path.GetDirectoryName(Directory), "custom_totems"), "zombie", out GameObject zombieKit))
            {
                UndeadTribe = TribeManager.Add(PluginGuid, "undead", GetTexture("undead_tribe"));
                TotemManager.NewTopPiece<ZombieTotem>("undead_totem", PluginGuid, UndeadTribe, zombieKit);
            }

            if (AssetBundleHelper.TryGet(Path.Combine(Path.GetDirectoryName(Directory), "custom_totems"), "mouse", out GameObject mouseKit))
            {
                RodentTribe = TribeManager.Add(PluginGuid, "rodent", GetTexture("rodent_tribe"));
                TotemManager.NewTopPiece<MouseTotem>("rodent_totem", PluginGuid, RodentTribe, mouseKit);
            }

            // binding the configs
            configAddTribesToVanillaCards = Config.Bind("General", "Add Tribes To Vanilla Cards", true, "Makes it so vanilla cards gain custom tribes from this mod if said tribe fits that card.");
            // Squirrel tagging defaults to off, while vanilla tagging defaults to on.
            configAddRodentTribeToSquirrels = Config.Bind("General", "Add Rodent Tribe To Squirrels", false, "Makes it so squirrels and aquasquirrels gain the rodent tribe.");


            // checks on whether to add the tribes to vanilla cards
            // this just feels fitting
            if (configAddTribesToVanillaCards.Value)
            {
                // Runs inside Awake, so the base game card list is changed at load time.
                AddTribesToVanillaCards();
            }

            if (configAddRodentTribeToSquirrels.Value)
            {
                AddRodentTribeToSquirrels();
            }
        }

        // makes vanilla cards gain tribes under certain conditions
        public static void AddTribesToVanillaCards()
        {
            // feline tribe
            CardExtensions.CardByName(CardManager.BaseGameCards, "Cat").AddTribes(FelineTribe);

            // aquatic tribe
            CardExtensions.CardByName(CardManager.BaseGameCards, "Bullfrog").AddTribes(AquaticTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Tadpole").AddTribes(AquaticTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Kraken").AddTribes(AquaticTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Shark").AddTribes(AquaticTribe);

            // undead tribe - obvious ones first
            CardExtensions.CardByName(CardManager.BaseGameCards, "Snelk").AddTribes(UndeadTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Snelk_Neck").AddTribes(UndeadTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "SkeletonPirate").AddTribes(UndeadTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "SkeletonParrot").AddTribes(UndeadTribe);

            // rodent tribe
            CardExtensions.CardByName(CardManager.BaseGameCards, "Beaver").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "FieldMouse").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Mole").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "MoleMan").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "MoleSeaman").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "PackRat").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Porcupine").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Rabbit").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Warren").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "SquirrelBall").AddTribes(RodentTribe);

            // amalgam moment
            // amalgam can have any tribe
            CardExtensions.CardByName(CardManager.BaseGameCards, "Amalgam").AddTribes(FelineTribe);
            // Each call adds one tribe, so Amalgam ends up with all four mod tribes on top of the
            // ones it already had.
            CardExtensions.CardByName(CardManager.BaseGameCards, "Amalgam").AddTribes(AquaticTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Amalgam").AddTribes(UndeadTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "Amalgam").AddTribes(RodentTribe);
        }

        /// <summary>
        /// Kept apart from AddTribesToVanillaCards so it follows its own config switch.
        /// </summary>
        public static void AddRodentTribeToSquirrels()
        {
            CardExtensions.CardByName(CardManager.BaseGameCards, "Squirrel").AddTribes(RodentTribe);
            CardExtensions.CardByName(CardManager.BaseGameCards, "AquaSquirrel").AddTribes(RodentTribe);
        }

        // EDIT: now makes sure the given bundle of totems choices can't overflow the menu
        [HarmonyPrefix, HarmonyPatch(typeof(BuildTotemSequencer), "GenerateTotemChoices")]
        public static bool GenerateTotemChoicesPatch(ref BuildTotemSequencer __instance, ref List<ItemData> __result, BuildTotemNodeData nodeData, int randomSeed)
        {
            // basically the same as the vanilla code, but removes totems already in the run to add this mod's tribes and prevent overflow
            List<Tribe> tribes = new List<Tribe>
            {
                Tribe.Bird,
                Tribe.Canine,
                Tribe.Hooved,
                Tribe.Reptile,
                Tribe.Insect,
                FelineTribe,
                AquaticTribe,
                UndeadTribe,
                RodentTribe
            };

            // Squirrel is offered only once the squirrel head story event is completed.
            if (StoryEventsData.EventCompleted(StoryEvent.SquirrelHeadDiscovered))
                tribes.Add(Tribe.Squirrel);

            // Drops every tribe the run already owns as a top. For example, nine base tribes with
            // Canine and Feline owned leave seven.
            foreach (Tribe toptribe in RunState.Run.totemTops)
                tribes.Remove(toptribe);

            // A copy of the learned abilities, so later removals don't change progression data.
            List<Ability> abilities = new List<Ability>(ProgressionData.Data.learnedAbilities);
            // Keeps only modular part-1 abilities that are not already used as bottoms in this
            // run.
            abilities.RemoveAll(x => RunState.Run.totemBottoms.Contains(x) || !AbilitiesUtil.GetInfo(x).metaCategories.Contains(AbilityMetaCategory.Part1Modular));
            int topsChosen = 0;
            // Before totems are learned, three tops are offered only if the run already has a
            // bottom; otherwise zero.
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.Totems))
            {
                if (RunState.Run.totemBottoms.Count > 0)
                {
                    topsChosen = 3;
                }
            }
            else
            {
                // randomSeed++ passes the current seed and then advances it, so each random draw
                // in this method uses a new seed.
                topsChosen = SeededRandom.Range(1, 3, randomSeed++);
                // A run with no tops is offered two tops; a run with tops but no bottoms is
                // offered one.
                if (RunState.Run.totemTops.Count == 0)
                {
                    topsChosen = 2;
                }
                else if (RunState.Run.totemBottoms.Count == 0)
                {
                    topsChosen = 1;
                }
            }

            // Caps the number of tops at the tribes left, which keeps the menu from overflowing.
            // For example, 2 wanted with 1 tribe left gives 1.
            topsChosen = Mathf.Min(topsChosen, tribes.Count);
            // Bottoms fill the rest of the three slots but never exceed the abilities left. For
            // example, topsChosen 1 with 5 abilities gives 2; with 0 abilities it gives 0.
            int bottomsChosen = Mathf.Min(3 - topsChosen, abilities.Count);
            List<ItemData> tops = new List<ItemData>();
            for (int i = 0; i < topsChosen; i++)
            {
                TotemTopData totemTopData = new TotemTopData();
                totemTopData.prerequisites = new TotemTopData.TriggerCardPrerequisites();
                totemTopData.prerequisites.tribe = tribes[SeededRandom.Range(0, tribes.Count, randomSeed++)];
                // Removing the picked tribe stops the same top from being offered twice.
                tribes.Remove(totemTopData.prerequisites.tribe);
                tops.Add(totemTopData);
            }
            List<ItemData> bottoms = new List<ItemData>();
            // Each successful pick removes one ability, and bottomsChosen is at most the starting
            // ability count. So abilities stays non-empty until the loop ends.
            while (bottoms.Count < bottomsChosen)
            {
                TotemBottomData totemBottomData = new TotemBottomData();
                totemBottomData.effect = TotemEffect.Ability;
                totemBottomData.effectParams = new TotemBottomData.EffectParameters();
                if (abilities.Count == 0)
                {
                    totemBottomData.effectParams.ability = Ability.Transformer;
                }
                else
                {
                    // Rolls a power cap, and only abilities at or below it are candidates. When
                    // none qualify, nothing is added and the loop rolls again with the next seed.
                    int powerLevelRoll = SeededRandom.Range(0, 7, randomSeed++);
                    List<Ability> abilityReplacements = abilities.FindAll(x => AbilitiesUtil.GetInfo(x).powerLevel <= powerLevelRoll);
                    if (abilityReplacements.Count > 0)
                    {
                        totemBottomData.effectParams.ability = abilityReplacements[SeededRandom.Range(0, abilityReplacements.Count, randomSeed++)];
                        abilities.Remove(totemBottomData.effectParams.ability);
                        bottoms.Add(totemBottomData);
                    }
                }
            }

            // The final list comes from TotemsUtil combining the chosen tops and bottoms.
            __result = TotemsUtil.AlternateTopsAndBottoms(tops, bottoms);
            // Returning false makes Harmony skip the game's own GenerateTotemChoices, so this list
            // is the one used.
            return false;
        }

        public void AddDevStuff()
        {
            // Gives Squirrel the undead tribe, looked up by guid and name, and sets both Squirrel
            // and Geck to 99 health and 1 attack; Geck also gains Flying.
            CardInfo squirrel = CardExtensions.CardByName(CardManager.BaseGameCards, "Squirrel");
            squirrel.AddTribes(GuidManager.GetEnumValue<Tribe>(PluginGuid, "undead"));
            squirrel.baseHealth = 99;
            squirrel.baseAttack = 1;

            CardInfo gecko = CardExtensions.CardByName(CardManager.BaseGameCards, "Geck");
            gecko.AddAbilities(Ability.Flying);
            gecko.baseHealth = 99;
            gecko.baseAttack = 1;
        }

        // pretty much just nicked from another mod, had to adapt some parts though
        public static Texture2D GetTexture(string path)
        {
            // Reads Artwork/<path>.png beside the DLL. File.ReadAllBytes throws if the file is
            // missing, which would stop Awake at that tribe.
            byte[] bytes = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Directory), "Artwork/", path + ".png"));
            // The 2x2 size is a placeholder, because LoadImage resizes the texture to the PNG's
            // dimensions.
            Texture2D texture = new Texture2D(2, 2);
            ImageConversion.LoadImage(texture, bytes);
            // Point filtering keeps pixel edges sharp when the texture is scaled.
            texture.filterMode = FilterMode.Point;
            return texture;
        }
    }
}
