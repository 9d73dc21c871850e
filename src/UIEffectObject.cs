/*
 * At start, sets every particle and mesh renderer under this object, including inactive ones, to
 * render queue 4001.
 */
using UnityEngine;

public class UIEffectObject : MonoBehaviour
{
    private void Start()
    {
        var particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);

        for (var i = 0; i < particles.Length; ++i) {
            var r = particles[i].renderer as ParticleSystemRenderer;

            // Renderers that are not ParticleSystemRenderer are skipped.
            if (r == null)
                continue;

            // Reading .material gives each renderer its own material instance, so the queue change
            // does not alter the shared material.
            r.material.renderQueue = 4001;
        }

        var meshs = gameObject.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < meshs.Length; i++)
        {
            meshs[i].material.renderQueue = 4001;
        }
    }
}
