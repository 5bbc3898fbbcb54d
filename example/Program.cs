// Does the game's part: a part in flight from its config and save, whose engine runs, then flames out.
using System;
using LorleTia;
using UnityEngine;

HighLogic.LoadedSceneIsFlight = true;
Time.deltaTime = 0.5f;
Part part = new Part { vessel = new Vessel { atmDensity = 1.2 } };
ModuleEngines engine = part.AddModule<ModuleEngines>();
engine.EngineIgnited = true;
engine.requestedThrottle = 1f;
EngineFrostModule module = part.AddModule<EngineFrostModule>();
Material iced = new Material("_IceColor"), plain = new Material("_Color");
part.model.Add(new Renderer { name = "body", material = iced });
part.model.Add(new Renderer { name = "nozzle", material = plain });

module.frostAmount = 0.2f; // as the save holds it
module.OnStart(PartModule.StartState.Flying);
int ice = Shader.PropertyToID(module.shaderProperty);
for (int frame = 0; frame <= 14; frame++)
{
    if (frame == 9) engine.flameout = true;
    if (frame > 0) module.Update();
    if (frame % 2 == 0)
        Console.WriteLine($"frame {frame}: frost {module.frostAmount:F2}, body {iced.GetColor(ice)}, nozzle {plain.GetColor(ice)}");
}
