/*
 * Snapshot of a model's renderers and their material arrays, taken once at construction, so the
 * model can be switched to one material and back. Both methods skip renderers that have been
 * destroyed since the snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace garderel
{
    public class UserDefineData
    {
        class RendererMaterials
        {
            public Renderer render;
            public Material[] materials;

            public RendererMaterials(Renderer render)
            {
                this.render = render;
                if (render)
                {
                    // The array captured here is what RestoreAllMaterial puts back.
                    materials = render.materials;
                }
            }
        }

        RendererMaterials[] m_rms;

        public UserDefineData(GameObject obj)
        {
            var lst = new List<Renderer>();
            obj.GetComponentsInChildren(lst);
            m_rms = new RendererMaterials[lst.Count];
            for (int i = 0; i < lst.Count; i++)
            {
                m_rms[i] = new RendererMaterials(lst[i]);
            }
        }

        public void ReplaceAllMaterial(Material material)
        {
            for (int i = 0; i < m_rms.Length; i++)
            {
                if (m_rms[i].render)
                {
                    // Each renderer gets the single replacement material; the snapshot is left
                    // untouched, so restore still works after any number of replacements.
                    m_rms[i].render.material = material;
                }
            }
        }

        public void RestoreAllMaterial()
        {
            for (int i = 0; i < m_rms.Length; i++)
            {
                if (m_rms[i].render)
                {
                    m_rms[i].render.materials = m_rms[i].materials;
                }
            }
        }
    }
}
