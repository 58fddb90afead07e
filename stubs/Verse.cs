// Game engine stand-in.
using System.Reflection;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;

namespace Verse;

public class Def { public string defName; }
public class BrokenStateDef : Def { public Type stateClass; }

public class MapConditionDef : Def
{
    public Type conditionClass;
    public static MapConditionDef Named(string name) => DefDatabase<MapConditionDef>.GetNamed(name);
}

public static class DefDatabase<T> where T : Def
{
    /// <summary>
    /// A missing name throws here, while RimWorld's GetNamed logs an error and returns null.
    /// </summary>
    public static T GetNamed(string name) => (T) ModLoader.defs[name];
}

public static class ModLoader
{
    public static Dictionary<string, Def> defs = new();

    // Loads the mod's assembly and its Defs/.
    public static void LoadMod(string assemblyFile)
    {
        var types = Assembly.LoadFrom(assemblyFile).GetTypes().Concat(typeof(Def).Assembly.GetTypes());
        Type Named(string name) => types.First(t => t.Name == name);
        foreach (var file in Directory.GetFiles(Path.GetDirectoryName(assemblyFile) + "/Defs"))
        foreach (var node in XElement.Load(file).Elements())
        {
            var def = (Def) Activator.CreateInstance(Named(node.Name.LocalName));
            foreach (var child in node.Elements())
            {
                var field = def.GetType().GetField(child.Name.LocalName);
                field.SetValue(def, field.FieldType == typeof(Type) ? Named(child.Value) : child.Value);
            }
            defs[def.defName] = def;
        }
    }
}

public class Thing
{
    public Map Map;
    public int spawnTick;
    public Color DrawColor;
    /// <summary>
    /// Only drops the thing from its map's list and leaves Map set, unlike RimWorld's Destroy,
    /// which despawns it.
    /// </summary>
    public void Destroy() => Map.listerThings.Remove(this);
}

public class RaceProperties { public bool Humanlike; }

public class BrokenState
{
    public virtual void PostStart() { }
    public virtual bool ForceHostileTo(Thing t) => false;
    public virtual bool ForceHostileTo(Faction f) => false;
}

public class Pawn : Thing
{
    public RaceProperties RaceProps = new();
    public BrokenState brokenState;

    public void StartBrokenState(BrokenStateDef def) =>
        (brokenState = (BrokenState) Activator.CreateInstance(def.stateClass)).PostStart();
}

public class Corpse : Thing
{
    public Pawn InnerPawn;
    public List<object> comps = new();
    public int Age => Find.TickManager.TicksGame - spawnTick;
    public T GetComp<T>() => comps.OfType<T>().FirstOrDefault();
}

public enum ThingRequestGroup { Corpse, Pawn }

public class ListerThings : List<Thing>
{
    public List<Thing> ThingsInGroup(ThingRequestGroup group) =>
        this.Where(t => group == ThingRequestGroup.Corpse ? t is Corpse : t is Pawn).ToList();
}

public class Map { public ListerThings listerThings = new(); }

public static class GenSpawn
{
    public static Thing Spawn(Thing thing, Map map)
    {
        (thing.Map, thing.spawnTick) = (map, Find.TickManager.TicksGame);
        map.listerThings.Add(thing);
        return thing;
    }
}

public class TickManager { public int TicksGame; }

public static class Find
{
    public static List<Map> Maps = new();
    public static TickManager TickManager = new();
    public static Storyteller Storyteller = new();
    public static Map VisibleMap => Maps[0];
}

public class MapCondition
{
    public MapConditionDef def;
    public int duration;
    /// <summary>
    /// Never expires here, while in RimWorld a timed condition expires once its duration has
    /// passed.
    /// </summary>
    public virtual bool Expired => false;
    public virtual void MapConditionTick() { }

    public virtual void ExposeData()
    {
        Scribe_Values.LookValue(ref def, "def");
        Scribe_Values.LookValue(ref duration, "duration");
    }
}

public static class Scribe_Values
{
    public static bool saving;
    public static Dictionary<string, object> store = new();

    public static void LookValue<T>(ref T value, string label, T defaultValue = default)
    {
        // Stores every value, defaults included, while RimWorld's saver skips values equal to the
        // default.
        if (saving) store[label] = value;
        else value = store.TryGetValue(label, out var saved) ? (T) saved : defaultValue;
    }
}
