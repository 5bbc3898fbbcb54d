/*
 * Tints an engine part's materials with a frost colour whose strength rises while the air is dense
 * enough and any engine on the part is ignited, not flamed out and throttled past a threshold, and
 * falls otherwise. OnStart resolves the shader property, the engine list and the renderer set,
 * then paints the saved level. Update moves the level each frame and repaints only when it
 * changes. The level is persisted, so a reloaded craft starts at its stored frost.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorleTia
{
    public class EngineFrostModule : PartModule
    {
        [KSPField]
        public string shaderProperty = "_IceColor";

        [KSPField]
        public Color frostColor = new Color(0.85f, 0.93f, 1f, 1f);

        [KSPField]
        public double minAtmDensity = 0.01;

        [KSPField]
        public float minFlowThreshold = 0.05f;

        [KSPField]
        public float buildRate = 0.25f; // fraction per second toward full frost

        [KSPField]
        public float clearRate = 0.5f;  // fraction per second toward clear

        [KSPField(isPersistant = true, guiActive = true, guiName = "Frost Level")]
        [UI_FloatRange(minValue = 0f, maxValue = 1f, stepIncrement = 0.05f)]
        public float frostAmount = 0f;

        [KSPField]
        public string targetRendererName = ""; // leave blank to target all renderers

        private Renderer[] renderers;
        private List<ModuleEngines> engines;
        private int propertyId;

        public override void OnStart(StartState state)
        {
            base.OnStart(state);

            // The ID must be set before ApplyFrostToRenderers runs, since it is the key for
            // HasProperty and SetColor.
            propertyId = Shader.PropertyToID(shaderProperty);
            engines = part.FindModulesImplementing<ModuleEngines>();

            // Renderers are cached before the first paint because ApplyFrostToRenderers indexes
            // the array without a null check.
            CacheRenderers();
            ApplyFrostToRenderers(frostAmount);
        }

        private void CacheRenderers()
        {
            List<Renderer> list = part.FindModelComponents<Renderer>();
            if (list == null)
            {
                renderers = new Renderer[0];
                return;
            }

            if (string.IsNullOrEmpty(targetRendererName))
            {
                renderers = list.ToArray();
                return;
            }

            // Filter renderers by name if requested
            List<Renderer> filtered = new List<Renderer>();
            for (int i = 0; i < list.Count; i++)
            {
                // Names must match exactly; if none match, the array is empty and no material is
                // tinted.
                if (list[i] != null && list[i].name == targetRendererName)
                    filtered.Add(list[i]);
            }
            renderers = filtered.ToArray();
        }

        private bool IsFuelFlowing()
        {
            if (engines == null || engines.Count == 0) return false;

            for (int i = 0; i < engines.Count; i++)
            {
                ModuleEngines eng = engines[i];
                if (eng == null) continue;
                if (!eng.EngineIgnited) continue;
                if (eng.flameout) continue;
                // One qualifying engine is enough; a throttle of 0.04 against the default 0.05
                // skips that engine.
                if (eng.requestedThrottle < minFlowThreshold) continue;

                return true;
            }
            return false;
        }

        public void Update()
        {
            // renderers stays null until OnStart has run, so this also waits for setup.
            if (!HighLogic.LoadedSceneIsFlight || vessel == null || renderers == null)
                return;

            bool inAtmo = vessel.atmDensity >= minAtmDensity;
            bool fuelFlowing = IsFuelFlowing();
            bool shouldFrost = inAtmo && fuelFlowing;

            float previous = frostAmount;

            if (shouldFrost)
            {
                // With the default 0.25 per second, going from clear to full frost takes 4
                // seconds; clearing at 0.5 takes 2.
                frostAmount = Mathf.MoveTowards(frostAmount, 1f, buildRate * Time.deltaTime);
            }
            else
            {
                frostAmount = Mathf.MoveTowards(frostAmount, 0f, clearRate * Time.deltaTime);
            }

            // Once the level rests at 0 or 1 nothing changes, so materials are not rewritten every
            // frame.
            if (!Mathf.Approximately(previous, frostAmount))
            {
                ApplyFrostToRenderers(frostAmount);
            }
        }

        private void ApplyFrostToRenderers(float amount)
        {
            float v = Mathf.Clamp01(amount);
            // Lerping from transparent black scales alpha too: at 0.5 the default colour becomes
            // (0.425, 0.465, 0.5, 0.5).
            Color final = Color.Lerp(Color.clear, frostColor, v);

            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                if (r == null) continue;

                Material mat = r.material;
                if (mat == null) continue;

                // Materials whose shader lacks the property are left untouched.
                if (mat.HasProperty(propertyId))
                {
                    mat.SetColor(propertyId, final);
                }
            }
        }
    }
}
