/*
 * Runs the mod for nine game days: a living human and three corpses (a bitten human, an unbitten
 * human and a plain pawn) share one map, the condition is ticked by hand and turned airborne on
 * day three, and each day's things are printed.
 */
#:project ../src/Zombies.csproj
#:property PublishAot=false
// The game's part: loads the mod, makes a map and the condition, and runs 9 days.
using UnityEngine;
using Verse;

ModLoader.LoadMod(AppContext.BaseDirectory + "Zombies.dll");
var map = new Map();
Find.Maps.Add(map);
BiteablePawn Human(bool bitten = false) => new() {RaceProps = {Humanlike = true}, bitten = bitten};
GenSpawn.Spawn(Human(), map);
foreach (var pawn in new[] {Human(true), Human(), new Pawn()})
    GenSpawn.Spawn(new Corpse {InnerPawn = pawn}, map);
var def = MapConditionDef.Named("ZombieVirus");
var condition = (MapCondition_Zombies) Activator.CreateInstance(def.conditionClass)!;
condition.def = def;

for (var tick = 1; tick <= 540000; tick++)
{
    // Corpse ages and spawn ticks read this clock.
    Find.TickManager.TicksGame = tick;
    condition.MapConditionTick();
    if (tick == 180000) condition.SetAirborne();
    if (tick % 60000 == 0)
        Console.WriteLine($"Day {tick / 60000}: " + string.Join(", ", map.listerThings.Select(t =>
            t is Pawn p ? p.brokenState?.GetType().Name ?? "Pawn" : t.DrawColor == Color.green ? "green Corpse" : "Corpse")));
}
