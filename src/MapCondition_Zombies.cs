/*
 * Runs a map condition that never expires, regularly fires zombie raid incidents and turns
 * eligible corpses into zombies. On each tick the condition counts down to the next raid. When the
 * countdown reaches zero it draws a new delay scaled by storyteller threat, and then it runs a
 * reanimation pass. That pass raises bitten corpses and, once SetAirborne has been called, also
 * unbitten ones after a one-day wait. The raid countdown, airborne flag and airborne start tick
 * are saved so that timing carries across reloads.
 */
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public class MapCondition_Zombies : MapCondition
    {
        public bool isAirborne;

        private int airborneTick = Find.TickManager.TicksGame;
        private int ticksSinceLastSpawn;

        private bool setCorpsesGreen;
        private int ticksUntilNextZombieRaid;

        private int minRaidTickBase = 180000; // 3 days

        private int maxRaidTickBase = 500000; // ~8 days

        private int firstRaidTickMin = 75000; // 1.25 days

        public MapCondition_Zombies()
        {
            duration = 999999999;

            isAirborne = false;
            setCorpsesGreen = false;

            // The first delay is never shorter than firstRaidTickMin.
            ticksUntilNextZombieRaid =
                GenerateTicksUntilNextRaid(true); // spawns can still happen if the Map Condition is airborne
        }

        public override bool Expired => false; // should always be false since current version of ZombieMod has no End Script

        public void SetAirborne()
        {
            def = MapConditionDef.Named("ZombieVirusAirborne");
            isAirborne = true;
            // Resetting the clock here makes the 24000-tick airborne delay in HandleReanimation
            // count from this call.
            airborneTick = Find.TickManager.TicksGame;
        }

        public override void MapConditionTick()
        {
            base.MapConditionTick();

            setCorpsesGreen = ZombieMod_Utility.SetCorpsesGreen();

            HandleZombieRaid();

            HandleReanimation();
        }

        private void HandleZombieRaid()
        {
            ticksUntilNextZombieRaid--;

            if (ticksUntilNextZombieRaid <= 0)
            {
                ticksUntilNextZombieRaid = GenerateTicksUntilNextRaid();

                var parms = new IncidentParms {points = 0};
                IncidentDef.Named("ZombieRaid").Worker.TryExecute(parms);
            }
        }

        /// <summary>
        /// Lower threat gives longer gaps between raids: a threatScale of 1 gives 1.0, 0.5 gives
        /// 1.5, and any threatScale of 1.3 or more is held at the 0.7 floor.
        /// </summary>
        private float GetChallengeModifier()
        {
            var modifier = 2f - Find.Storyteller.difficulty.threatScale;

            if (modifier < 0.7f) modifier = 0.7f;

            return modifier;
        }

        private int GenerateTicksUntilNextRaid(bool first)
        {
            var modifier = GetChallengeModifier();

            // With a modifier of 1 the delay is drawn from 180000 to 500000 ticks, and at the 0.7
            // floor from 126000 to 350000 ticks.
            var ticks = Random.Range((int) (minRaidTickBase * modifier),
                (int) (maxRaidTickBase * modifier)); // randomly generating raid spawn times

            if (first && ticks < firstRaidTickMin) // first raid comes no earlier than the minimum
                ticks = firstRaidTickMin;

            return ticks;
        }

        private int GenerateTicksUntilNextRaid() => GenerateTicksUntilNextRaid(false);

        private void HandleReanimation()
        {
            ticksSinceLastSpawn++;
            // The counter resets when it reaches 26, so a scan runs once every 26 ticks.
            if (ticksSinceLastSpawn > 25)
            {
                ticksSinceLastSpawn = 0;

                if (Find.Maps.SelectMany(m => m.listerThings.ThingsInGroup(ThingRequestGroup.Corpse)) != null)
                {
                    // Corpses are gathered from every map, not only from this condition's map.
                    var allCorpses =
                        Find.Maps.SelectMany(m => m.listerThings.ThingsInGroup(ThingRequestGroup.Corpse)).ToList();

                    for (var j = allCorpses.Count - 1; j >= 0; j--)
                    {
                        var c = allCorpses[j] as Corpse;

                        if (c.InnerPawn is BiteablePawn && ((BiteablePawn) c.InnerPawn).CanReanimate())
                        {
                            if (((BiteablePawn) c.InnerPawn).bitten)
                            {
                                // A bitten corpse qualifies once it is older than 1000 ticks and
                                // has a 2.5% chance per scan, so one that stays eligible rises
                                // after about 40 scans on average.
                                if (c.Age > 1000 && Random.value > 0.975f)
                                {
                                    var comp = c.GetComp<CompRottable>();
                                    if (comp == null || comp.Stage != RotStage.Dessicated) ZombieMod_Utility.ZombieFactory(c);
                                }
                            }
                            else if (isAirborne && Find.TickManager.TicksGame - airborneTick >= 24000 && c.Age > 12000 &&
                                     Random.value > 0.975f)
                            {
                                // An unbitten corpse can rise only after the condition has been
                                // airborne for 24000 ticks and the corpse is older than 12000
                                // ticks; desiccated corpses are skipped in both branches.
                                var comp = c.GetComp<CompRottable>();
                                if (comp == null || comp.Stage != RotStage.Dessicated) ZombieMod_Utility.ZombieFactory(c);
                            }
                        }
                    }
                }
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();

            // A save without this key falls back to the game tick at load time.
            Scribe_Values.LookValue(ref airborneTick, "airborneTick", Find.TickManager.TicksGame);
            // The flag is saved so the airborne state survives a reload.
            Scribe_Values.LookValue(ref isAirborne, "isAirborne");
            Scribe_Values.LookValue(ref ticksUntilNextZombieRaid, "ticksUntilNextZombieRaid",
                ticksUntilNextZombieRaid);
        }
    }
}
