/*
 * Helper functions for bounce effects and particle creation. The three bounce helpers build a
 * scale-type BouncingObj from the object's current scale and differ only in amplitude, duration,
 * count and starting angle. CreateParticles maps a kind to a resource folder and a number of
 * copies. It then makes one template object per texture, placed above the top edge of the screen
 * under main, and instantiates that many clones of each. Only the clones are returned; the
 * templates stay parented to main.
 */
using System.Collections.Generic;
using UnityEngine;
using EngineObjects;

namespace EngineObjects
{
    public static class ServiceFunctions
    {
        public static void BounceSelectingContent(GameObject go)
        {
            EngineObjects.BouncingObj bObj = new EngineObjects.BouncingObj(go, 1f, 0.085f, EngineConfig.timeBounceSelectingContent, 2.5f, go.transform.localScale, 3, EngineObjects.BouncingObj.BounceParam.Scale, true, 0f);
        }

        public static void BounceButtonUI(GameObject go)
        {
            EngineObjects.BouncingObj bObj = new EngineObjects.BouncingObj(go, 1f, 0.085f, EngineConfig.timeBounceButton, 2.5f, go.transform.localScale, 3, EngineObjects.BouncingObj.BounceParam.Scale, true, 180f);
        }

        public static void BounceButtonUIScreen2(GameObject go)
        {
            EngineObjects.BouncingObj bObj = new EngineObjects.BouncingObj(go, 1, 0.15f, EngineConfig.timeBounceButton, 0.5f, go.transform.localScale, 2, EngineObjects.BouncingObj.BounceParam.Scale, true, 180f);
        }

        public static List<GameObject> CreateParticles(ParticliesKind kind, GameObject main)
        {
            List<GameObject> tmp = new List<GameObject>();

            string path;
            // Confetti keeps this default of 2 copies, because its case does not set the count.
            int Capability = 2;

            switch (kind)
            {
                case ParticliesKind.Balls:
                    path = "Scenes/All_Images/Balls";
                    Capability = 5;
                    break;
                case ParticliesKind.Baloons:
                    path = "Scenes/All_Images/Baloons";
                    Capability = 2;
                    break;
                case ParticliesKind.Confetti:
                    path = "Scenes/All_Images/Sparks";
                    break;
                default:
                    path = "Scenes/All_Images/Balls";
                    // Unknown kinds use the Balls folder, but with 16 copies instead of 5.
                    Capability = 16;
                    break;
            }

            Object[] particles = Resources.LoadAll(path);

            Texture tex;

            GameObject particle, go;
            float max = DeviceObj.WorldScreenRect.yMax;

            Vector3 pos = Vector3.zero;

            int len = particles.Length;

            for (int i = 0; i < len; i++)
            {
                // Assumes every asset in the folder is a Texture.
                tex = (Texture) particles[i];

                particle = ButtonObj.CreateObjectFromTexture(tex.name, tex, new Vector2());

                // Places the template 300 units plus half its own height above the screen's top
                // edge, at x 0 and z 0.
                pos.y = max + particle.GetComponent<Renderer>().bounds.extents.y + 300f;
                particle.transform.position = pos;
                particle.transform.parent = main.transform;

                for (int a = 0; a < Capability; a++)
                {
                    go = Object.Instantiate(particle);

                    tmp.Add(go);
                }
            }
            // For example, a Balls folder holding 3 textures returns 15 clones.
            return tmp;
        }
    }
}
