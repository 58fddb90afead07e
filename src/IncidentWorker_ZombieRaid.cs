using Verse;
using Verse.AI;

namespace RimWorld
{
    public class IncidentWorker_ZombieRaid : IncidentWorker
    {
        // A zombie per humanlike non-zombie pawn on the visible map, times the threat scale; at least one.
        public override bool TryExecute(IncidentParms parms)
        {
            var map = Find.VisibleMap;
            var colonists = map.listerThings.ThingsInGroup(ThingRequestGroup.Pawn).Cast<Pawn>()
                .Count(p => p.RaceProps.Humanlike && p.brokenState is not BrokenState_Zombie);
            var count = (int) (colonists * Find.Storyteller.difficulty.threatScale);

            if (count < 1) count = 1;

            for (var i = 0; i < count; i++)
                ZombieMod_Utility.SpawnZombie(new BiteablePawn {RaceProps = {Humanlike = true}}, map);

            return true;
        }
    }
}
