/*
 * Drives the zombie map condition tick by tick with xUnit: whom a zombie is hostile to, which
 * corpses turn green and rise, what the airborne switch and raids change, and what survives a save
 * and load. xUnit makes a new instance per test, so the constructor resets the maps, the clock and
 * the condition every time.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using Xunit;

public class ZombieTests
{
    private readonly Map map = new();
    private MapCondition_Zombies condition;

    public ZombieTests()
    {
        ModLoader.LoadMod(AppContext.BaseDirectory + "Zombies.dll");
        Find.Maps = new() {map};
        Find.TickManager = new();
        NewCondition();
    }

    private void NewCondition()
    {
        var def = MapConditionDef.Named("ZombieVirus");
        condition = (MapCondition_Zombies) Activator.CreateInstance(def.conditionClass);
        condition.def = def;
    }

    /// <summary>
    /// Checks until before each tick; a null until yields null, which is not true, so then only the
    /// count stops it. Run(3) moves the clock 3, and an until that is already true moves it 0.
    /// </summary>
    private void Run(int ticks, Func<bool> until = null)
    {
        while (ticks-- > 0 && until?.Invoke() != true)
        {
            Find.TickManager.TicksGame++;
            condition.MapConditionTick();
        }
    }

    private BiteablePawn Human(bool bitten = false) => new() {RaceProps = {Humanlike = true}, bitten = bitten};

    private Corpse Corpse(Pawn pawn) => (Corpse) GenSpawn.Spawn(new Corpse {InnerPawn = pawn}, map);

    private int Zombies() => map.listerThings.FindAll(t => (t as Pawn)?.brokenState is BrokenState_Zombie).Count;

    [Fact]
    public void ZombieIsHostileToHumanlikesOnly()
    {
        // The dictionary is static, so it is emptied before the spawn fills it.
        ConceptDecider.opportunities = new();
        var zombie = new Pawn();
        ZombieMod_Utility.SpawnZombie(zombie, map);
        var s = zombie.brokenState;

        Assert.Equal(OpportunityType.Critical, ConceptDecider.opportunities[ConceptDefOf.AnimalsDontAttackDoors]);
        Assert.True(s.ForceHostileTo(Human()) && s.ForceHostileTo(new Faction {def = {humanlikeFaction = true}}));
        Assert.False(s.ForceHostileTo(new Pawn()) || s.ForceHostileTo(new Thing()) || s.ForceHostileTo(new Faction()));
    }

    [Fact]
    public void BittenCorpsesTurnGreenAndRise()
    {
        var bitten = Corpse(Human(true));
        Corpse(Human(true)).comps.Add(new CompRottable {Stage = RotStage.Dessicated});
        var unbitten = Corpse(Human());
        Corpse(new BiteablePawn {bitten = true});

        Run(1000);
        Assert.Equal((Color.green, default, 0), (bitten.DrawColor, unbitten.DrawColor, Zombies()));
        Run(15000);
        // Four corpses still make four things: only the fresh, bitten humanlike one rose, and its
        // pawn took its place.
        Assert.Equal((1, 4), (Zombies(), map.listerThings.Count));
    }

    [Fact]
    public void AirborneRaisesUnbittenCorpses()
    {
        Corpse(Human());
        Run(20000);
        condition.SetAirborne();
        Assert.Equal("ZombieVirusAirborne", condition.def.defName);

        // Corpse ages count from tick 0: none has risen at 43999, and one has by 58999.
        Run(23999);
        Assert.Equal(0, Zombies());
        Run(15000);
        Assert.Equal(1, Zombies());
    }

    [Fact]
    public void RaidsFollowTheThreatScale()
    {
        Find.Storyteller.difficulty.threatScale = 1.5f;
        NewCondition();
        foreach (var pawn in new[] {Human(), Human(), Human(), new Pawn()}) GenSpawn.Spawn(pawn, map);
        ZombieMod_Utility.SpawnZombie(Human(), map);

        // Stops on the first tick with a second zombie, so a count of five means four came at
        // once.
        Run(350000, () => Zombies() > 1);
        Assert.InRange(Find.TickManager.TicksGame, 126000, 349999);
        Assert.Equal(1 + 4, Zombies());
    }

    [Fact]
    public void LoadingKeepsAirborneAndRaidCountdown()
    {
        Corpse(Human());
        condition.SetAirborne();
        Scribe_Values.saving = true;
        condition.ExposeData();
        // The countdown is taken from the save and made absolute from tick 20000, where the loaded
        // condition resumes.
        var raidTick = 20000 + (int) Scribe_Values.store["ticksUntilNextZombieRaid"];

        Find.TickManager.TicksGame = 20000;
        NewCondition();
        Scribe_Values.saving = false;
        condition.ExposeData();

        Run(19000);
        Assert.Equal(1, Zombies());
        Run(raidTick, () => Zombies() > 1);
        Assert.Equal(raidTick, Find.TickManager.TicksGame);
    }
}
