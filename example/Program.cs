// The start: plays the host's part. The loader creates the plug-in and wakes it; then the game
// lists the tribes and the cards, runs the totem node and builds each custom totem top.
using BundleOfTotems;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

new GameObject("BepInEx_Manager").AddComponent<Plugin>().Awake();

string Name(Tribe tribe) => TribeManager.NewTribes.Find(info => info.tribe == tribe)?.name ?? tribe.ToString();

foreach (TribeManager.TribeInfo info in TribeManager.NewTribes)
    Console.WriteLine($"Tribe {info.name}: icon {info.icon.width}x{info.icon.height}");
foreach (CardInfo card in CardManager.BaseGameCards)
    Console.WriteLine($"Card {card.name}: {string.Join(", ", card.tribes.Select(Name))}");

// a run as the game's save would hold it
ProgressionData.Data.learnedMechanics.Add(MechanicsConcept.Totems);
ProgressionData.Data.learnedAbilities.AddRange([Ability.Flying, Ability.Sharp, Ability.Deathtouch, Ability.Submerge, Ability.Evolve, Ability.TriStrike]);
StoryEventsData.completedEvents.Add(StoryEvent.SquirrelHeadDiscovered);
RunState.Run.totemTops.Add(Plugin.UndeadTribe);
RunState.Run.totemBottoms.Add(Ability.Sharp);
int seed = args.Length > 0 ? int.Parse(args[0]) : 0;
foreach (ItemData choice in new BuildTotemSequencer().GenerateTotemChoices(new BuildTotemNodeData(), seed))
    Console.WriteLine(choice is TotemTopData top ? $"Choice top {Name(top.prerequisites.tribe)}" : $"Choice bottom {((TotemBottomData)choice).effectParams.ability}");

foreach (TribeManager.TribeInfo info in TribeManager.NewTribes)
{
    CompositeTotemPiece piece = Totem.BuildTop(new TotemTopData { prerequisites = new() { tribe = info.tribe } });
    Console.WriteLine($"Top {info.name}: {piece.GetType().Name} glows on {piece.emissiveRenderer.gameObject.name}");
}
