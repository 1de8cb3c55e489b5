/*
 * Caches one Material per shader name so repeated Get calls share it. Dispose destroys every
 * cached material.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // An unknown shader throws before anything is cached, so a later call tries the
                // lookup again.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // Keeps only the text after the last slash: Hidden/Foo becomes PostFX - Foo. A
                // name with no slash is used whole, since LastIndexOf gives -1.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            foreach (var material in m_Materials)
                GraphicsUtils.Destroy(material.Value);

            // Clearing lets a later Get build fresh materials.
            m_Materials.Clear();
        }
    }
}
