// Stand-in for the game that loads this plug-in, which cannot be had here: only the members that
// the module, the example and the tests use. Whoever plays the game's part builds the part, sets
// the scene and calls OnStart and Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KSPField : Attribute
{
    public bool isPersistant, guiActive;
    public string guiName;
}

public class UI_FloatRange : Attribute
{
    public float minValue, maxValue, stepIncrement;
}

public static class HighLogic
{
    public static bool LoadedSceneIsFlight;
}

public class Vessel
{
    public double atmDensity;
}

public class Part
{
    public Vessel vessel;
    public List<PartModule> Modules = new List<PartModule>();
    public List<Component> model = new List<Component>();

    public T AddModule<T>() where T : PartModule, new()
    {
        T module = new T { part = this };
        Modules.Add(module);
        return module;
    }

    public List<T> FindModulesImplementing<T>() => Modules.OfType<T>().ToList();
    public List<T> FindModelComponents<T>() where T : Component => model.OfType<T>().ToList();
}

public class PartModule
{
    public enum StartState { Flying }

    public Part part;
    public Vessel vessel => part.vessel;

    public virtual void OnStart(StartState state) { }
}

public class ModuleEngines : PartModule
{
    public bool EngineIgnited, flameout;
    public float requestedThrottle;
}
