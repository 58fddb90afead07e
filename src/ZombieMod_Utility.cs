/*
 * Marks and raises the corpses of bitten pawns: SetCorpsesGreen tints them on every map, and
 * ZombieFactory swaps a corpse for its inner pawn, which SpawnZombie spawns on the corpse's map
 * and puts into the Zombie broken state.
 */
using UnityEngine;

namespace Verse
{
    public static class ZombieMod_Utility
    {
        // Tints green the corpses of bitten pawns on every map; returns whether there was any.
        public static bool SetCorpsesGreen()
        {
            var corpses = Find.Maps.SelectMany(m => m.listerThings.ThingsInGroup(ThingRequestGroup.Corpse))
                .Where(c => ((Corpse) c).InnerPawn is BiteablePawn {bitten: true}).ToList();

            foreach (var c in corpses) c.DrawColor = Color.green;

            // True also when every match was green already.
            return corpses.Any();
        }

        public static void ZombieFactory(Corpse corpse)
        {
            SpawnZombie(corpse.InnerPawn, corpse.Map);
            corpse.Destroy();
        }

        public static void SpawnZombie(Pawn pawn, Map map)
        {
            GenSpawn.Spawn(pawn, map);
            pawn.StartBrokenState(DefDatabase<BrokenStateDef>.GetNamed("Zombie"));
        }
    }
}
