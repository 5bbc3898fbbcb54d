/*
 * Unit tests that drive the frost module through the stubs. Each test builds a fresh part with
 * Start, calls Update, and then reads frostAmount and the "_IceColor" colors left on the renderer
 * materials. Ice holds the id that the stub's shared Shader table gives that name, so it matches
 * the materials built with it.
 */
using LorleTia;
using UnityEngine;
using Xunit;

public class EngineFrostModuleTests
{
    static readonly int Ice = Shader.PropertyToID("_IceColor");
    Part part;
    ModuleEngines engine;
    Renderer body, nozzle, bare;

    // A part in flight in dense air with an idle engine before a running one.
    EngineFrostModule Start(float level, string target = "", bool start = true)
    {
        HighLogic.LoadedSceneIsFlight = true;
        Time.deltaTime = 0.1f;
        part = new Part { vessel = new Vessel { atmDensity = 1.0 } };
        // This first engine is never ignited. Tests that expect frost to build pass only if the
        // module looks past it to the running engine added next.
        part.AddModule<ModuleEngines>();
        engine = part.AddModule<ModuleEngines>();
        engine.EngineIgnited = true;
        engine.requestedThrottle = 1f;
        part.model.Add(body = new Renderer { name = "body", material = new Material("_IceColor") });
        part.model.Add(nozzle = new Renderer { name = "nozzle", material = new Material("_IceColor") });
        // The bare material lacks "_IceColor", so any painting has to skip it and leave it at
        // Color.clear.
        part.model.Add(bare = new Renderer { name = "bare", material = new Material("_Color") });
        EngineFrostModule module = part.AddModule<EngineFrostModule>();
        module.frostAmount = level;
        module.targetRendererName = target;
        // Passing start as false lets a test call Update before OnStart has run.
        if (start) module.OnStart(PartModule.StartState.Flying);
        return module;
    }

    /// <summary>
    /// The expected tint blends from clear, so the alpha scales too. For example, level 0.4 gives
    /// 40% of each frostColor channel.
    /// </summary>
    static Color Tint(EngineFrostModule module, float level) => Color.Lerp(Color.clear, module.frostColor, level);

    static Color Painted(Renderer renderer) => renderer.material.GetColor(Ice);

    [Fact]
    public void StartPaintsStoredLevelOnlyOnMaterialsWithTheProperty()
    {
        var module = Start(0.4f);
        Assert.Equal(Tint(module, 0.4f), Painted(body));
        Assert.Equal(Tint(module, 0.4f), Painted(nozzle));
        Assert.Equal(Color.clear, Painted(bare));
    }

    [Fact]
    public void FrostBuildsAtBuildRateAndTheTintFollows()
    {
        var module = Start(0f);
        module.Update();
        // Precision 5 compares to five decimals. With deltaTime 0.1, one frame from zero gives
        // buildRate × 0.1.
        Assert.Equal(module.buildRate * Time.deltaTime, module.frostAmount, 5);
        Assert.Equal(Tint(module, module.frostAmount), Painted(body));
    }

    [Fact]
    public void FrostClearsAtClearRateAndRepaintsOnlyOnChange()
    {
        var module = Start(1f);
        engine.flameout = true;
        module.Update();
        Assert.Equal(1f - module.clearRate * Time.deltaTime, module.frostAmount, 5);
        Assert.Equal(Tint(module, module.frostAmount), Painted(body));

        // At zero there is nothing left to clear, so the level stays put. The full frostColor set
        // by hand surviving Update shows that the module leaves the material alone when the level
        // does not move.
        module.frostAmount = 0f;
        body.material.SetColor(Ice, module.frostColor);
        module.Update();
        Assert.Equal(module.frostColor, Painted(body));
    }

    /// <summary>
    /// The rows cover not ignited, flamed out, throttle 0.04 against 0.05, and density 0.005
    /// against 1.0. Only a rise above the starting 0.5 counts as building, so clearing and holding
    /// both read as false.
    /// </summary>
    [Theory]
    [InlineData(false, false, 1f, 1.0, false)]
    [InlineData(true, true, 1f, 1.0, false)]
    [InlineData(true, false, 0.04f, 1.0, false)]
    [InlineData(true, false, 0.05f, 1.0, true)]
    [InlineData(true, false, 1f, 0.005, false)]
    public void FrostBuildsOnlyInDenseAirWithAnEngineRunning(bool ignited, bool flameout, float throttle, double density, bool builds)
    {
        var module = Start(0.5f);
        engine.EngineIgnited = ignited;
        engine.flameout = flameout;
        engine.requestedThrottle = throttle;
        part.vessel.atmDensity = density;
        module.Update();
        Assert.Equal(builds, module.frostAmount > 0.5f);
    }

    [Fact]
    public void TargetRendererNameLimitsThePaint()
    {
        var module = Start(0.4f, "nozzle");
        Assert.Equal(Tint(module, 0.4f), Painted(nozzle));
        Assert.Equal(Color.clear, Painted(body));

        // Calling Start again replaces part and the renderer fields, so body and nozzle here are
        // the new ones. A name that matches no renderer paints nothing.
        Start(0.4f, "missing");
        Assert.Equal(Color.clear, Painted(body));
        Assert.Equal(Color.clear, Painted(nozzle));
    }

    [Fact]
    public void NothingMovesOutsideFlightWithoutAVesselOrBeforeStart()
    {
        // The engine runs and the air is dense, so any Update that got through would move the
        // level. The final 0.5 shows that each of the three calls returned early.
        var module = Start(0.5f, start: false);
        module.Update();
        module.OnStart(PartModule.StartState.Flying);
        HighLogic.LoadedSceneIsFlight = false;
        module.Update();
        HighLogic.LoadedSceneIsFlight = true;
        part.vessel = null;
        module.Update();
        Assert.Equal(0.5f, module.frostAmount);
    }
}
