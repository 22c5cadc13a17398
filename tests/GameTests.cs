/*
 * Loads the plug-in once for the whole class and checks what it registered: the tribes and their
 * icons, the totem tops built for each tribe, the changes AddDevStuff makes to the cards, and the
 * totem node's choices. All of these run against static game state that every test shares. Choices
 * therefore replaces the save and the run on each call, so that one test's progress cannot leak
 * into another's roll.
 */
using BundleOfTotems;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;
using Xunit;

// The plug-in loaded once, as the loader does, and the game's parts run through it.
public class GameTests
{
    /// <summary>
    /// Creating the plug-in with AddComponent runs the BaseUnityPlugin constructor, which reads its
    /// BepInPlugin attribute and opens its settings file relative to the working directory.
    /// </summary>
    static readonly Plugin plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();

    /// <summary>
    /// The static field initializer runs before this body, so plugin already exists when Awake is
    /// called.
    /// </summary>
    static GameTests() => plugin.Awake();

    [Fact]
    public void Load_RegistersEachTribeWithItsIcon()
    {
        Assert.Equal(["feline", "aquatic", "undead", "rodent"], TribeManager.NewTribes.Select(info => info.name));
        Assert.Equal([Plugin.FelineTribe, Plugin.AquaticTribe, Plugin.UndeadTribe, Plugin.RodentTribe], TribeManager.NewTribes.Select(info => info.tribe));
        // Every icon is expected to load as a 64 by 64 PNG, with point filtering in place of the
        // Bilinear default.
        Assert.All(TribeManager.NewTribes, info => Assert.Equal((64, 64, FilterMode.Point), (info.icon.width, info.icon.height, info.icon.filterMode)));
    }

    [Fact]
    public void BuiltTops_GlowOnTheirEyes()
    {
        // BuildTop looks the tribe up in Totem.topPieces, so it only works for tribes whose top
        // piece the plug-in registered during Awake.
        string Glow(Tribe tribe)
        {
            CompositeTotemPiece piece = Totem.BuildTop(new TotemTopData { prerequisites = new() { tribe = tribe } });
            return $"{piece.GetType().Name} {piece.emissiveRenderer.gameObject.name}";
        }
        Assert.Equal("CatTotem EYES", Glow(Plugin.FelineTribe));
        Assert.Equal("FishTotem FishEyes", Glow(Plugin.AquaticTribe));
        Assert.Equal("ZombieTotem FishEyes", Glow(Plugin.UndeadTribe));
        Assert.Equal("MouseTotem eyes", Glow(Plugin.RodentTribe));
    }

    [Fact]
    public void AddDevStuff_MakesSquirrelUndeadAndGeckFlying()
    {
        // The cards live in the shared static BaseGameCards. AddAbilities appends without checking
        // for duplicates, so the exact match on geck.abilities holds only while AddDevStuff runs
        // once per process.
        plugin.AddDevStuff();
        CardInfo squirrel = CardManager.BaseGameCards.CardByName("Squirrel"), geck = CardManager.BaseGameCards.CardByName("Geck");
        Assert.Contains(Plugin.UndeadTribe, squirrel.tribes);
        Assert.Equal((1, 99), (squirrel.baseAttack, squirrel.baseHealth));
        Assert.Equal([Ability.Flying], geck.abilities);
        Assert.Equal((1, 99), (geck.baseAttack, geck.baseHealth));
    }

    // The totem node as the game runs it, with the plug-in's prefix in place; T a top, B a bottom.
    static List<ItemData> Choices(bool learned, Tribe[] owned, Ability[] ownedBottoms, bool squirrelHead = false, int seed = 0)
    {
        // Assigning a new ProgressionData drops everything learned by earlier calls.
        ProgressionData.Data = new() { learnedMechanics = learned ? [MechanicsConcept.Totems] : [] };
        ProgressionData.Data.learnedAbilities = [Ability.Flying, Ability.Sharp, Ability.Deathtouch, Ability.Submerge, Ability.Evolve, Ability.TriStrike, Ability.Transformer];
        StoryEventsData.completedEvents = squirrelHead ? [StoryEvent.SquirrelHeadDiscovered] : [];
        RunState.Run = new() { totemTops = [.. owned], totemBottoms = [.. ownedBottoms] };
        // The stub's GenerateTotemChoices returns an empty list, so every choice seen here comes
        // from the plug-in's prefix.
        return new BuildTotemSequencer().GenerateTotemChoices(new BuildTotemNodeData(), seed);
    }

    // the tops the game and the plug-in offer, less Squirrel
    static Tribe[] AllTops => [Tribe.Bird, Tribe.Canine, Tribe.Hooved, Tribe.Reptile, Tribe.Insect, Plugin.FelineTribe, Plugin.AquaticTribe, Plugin.UndeadTribe, Plugin.RodentTribe];

    /// <summary>
    /// For example, a top, a bottom and a top give "TBT".
    /// </summary>
    static string Pattern(List<ItemData> choices) => string.Concat(choices.Select(choice => choice is TotemTopData ? 'T' : 'B'));

    static Tribe[] Tops(List<ItemData> choices) => [.. choices.OfType<TotemTopData>().Select(top => top.prerequisites.tribe)];

    [Fact]
    public void TotemNode_BeforeTheMechanic_OffersTopsOnlyWithAnOwnedBottom()
    {
        // Squirrel is offered because the squirrel head is found and AllTops leaves it out. The
        // tops are sorted because the roll decides their order.
        Assert.Equal([Tribe.Squirrel, Plugin.UndeadTribe, Plugin.RodentTribe], Tops(Choices(false, AllTops.Except([Plugin.UndeadTribe, Plugin.RodentTribe]).ToArray(), [Ability.Sharp], true)).Order());
        Assert.Equal("TTT", Pattern(Choices(false, [], [Ability.Sharp])));
        // With no bottom owned, only bottoms are offered.
        Assert.Equal("BBB", Pattern(Choices(false, [], [])));
    }

    [Fact]
    public void TotemNode_OnceLearned_OffersWhatTheRunLacks()
    {
        HashSet<Tribe> offered = [];
        // Forty seeds are swept so that, taken together, the rolls reach every tribe.
        for (int seed = 0; seed < 40; seed++)
        {
            List<ItemData> choices = Choices(true, [Plugin.UndeadTribe], [Ability.Sharp], true, seed);
            Assert.Contains(Pattern(choices), new[] { "TBT", "TBB" });
            offered.UnionWith(Tops(choices));
            // A tribe is never offered twice in one node.
            Assert.Equal(Tops(choices).Distinct(), Tops(choices));
            Ability[] bottoms = [.. choices.OfType<TotemBottomData>().Select(bottom => bottom.effectParams.ability)];
            Assert.All(bottoms, bottom => Assert.Contains(bottom, new[] { Ability.Flying, Ability.Deathtouch, Ability.Submerge, Ability.Evolve }));
            Assert.Equal(bottoms.Distinct(), bottoms);
            // one tribe left: one top, however many the roll asks for
            Assert.Equal([Plugin.RodentTribe], Tops(Choices(true, AllTops.Except([Plugin.RodentTribe]).ToArray(), [Ability.Sharp], false, seed)));
        }
        // every top the run lacks, the game's and the plug-in's alike
        Assert.Equal(AllTops.Append(Tribe.Squirrel).Except([Plugin.UndeadTribe]).Order(), offered.Order());
        // Seed 0 with nothing owned gives a top, a bottom and a top. With a top owned but no
        // bottom, the same seed gives one top and two bottoms.
        Assert.Equal("TBT", Pattern(Choices(true, [], [Ability.Sharp])));
        Assert.Equal("TBB", Pattern(Choices(true, [Plugin.UndeadTribe], [])));
    }
}
