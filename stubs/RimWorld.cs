// Game engine stand-in.
using Verse;

namespace RimWorld;

public class IncidentDef : Def
{
    public Type workerClass;
    /// <summary>
    /// Makes a new worker on every read, unlike RimWorld, which caches one per def and sets its def
    /// field.
    /// </summary>
    public IncidentWorker Worker => (IncidentWorker) Activator.CreateInstance(workerClass);
    public static IncidentDef Named(string name) => DefDatabase<IncidentDef>.GetNamed(name);
}

public class IncidentParms { public float points; }
public class IncidentWorker { public virtual bool TryExecute(IncidentParms parms) => false; }

public class FactionDef { public bool humanlikeFaction; }
public class Faction { public FactionDef def = new(); }

public enum RotStage { Fresh, Dessicated }
public class CompRottable { public RotStage Stage; }

public class DifficultyDef { public float threatScale = 1; }
public class Storyteller { public DifficultyDef difficulty = new(); }

public class ConceptDef { }
public static class ConceptDefOf { public static ConceptDef AnimalsDontAttackDoors = new(); }
public enum OpportunityType { Critical }

public static class ConceptDecider
{
    public static Dictionary<ConceptDef, OpportunityType> opportunities = new();
    public static void TeachOpportunity(ConceptDef concept, OpportunityType type) => opportunities[concept] = type;
}
