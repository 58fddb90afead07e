/*
 * A broken mental state that raises a critical lesson prompt on start and forces hostility toward
 * humanlike pawns and humanlike factions.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace Verse.AI {
	public class BrokenState_Zombie : BrokenState {
		public override void PostStart() {
            ConceptDecider.TeachOpportunity(ConceptDefOf.AnimalsDontAttackDoors, OpportunityType.Critical);
		}

        public override bool ForceHostileTo(Thing t) {
            // Things that are not pawns yield false here.
            var pawn = t as Pawn;
            return pawn != null && pawn.RaceProps.Humanlike;
        }

        public override bool ForceHostileTo(global::RimWorld.Faction f) {
            return f.def.humanlikeFaction;
        }
    }
}
