// Stand-in for UnityEngine (Unity 4.6): Renderer, MeshRenderer, SkinnedMeshRenderer and SpriteRenderer.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _materials = new Material[0];
        private bool _instanced;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        /// <summary>
        /// Starts null here; Unity reports "Default" for a renderer that was never given a sorting
        /// layer.
        /// </summary>
        public string sortingLayerName { get; set; }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { SetMaterials(new[] { value }, false); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { SetMaterials(value, false); }
        }

        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { SetMaterials(new[] { value }, true); }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { SetMaterials(value, true); }
        }

        private void SetMaterials(Material[] materials, bool instanced)
        {
            _materials = materials == null ? new Material[0] : (Material[])materials.Clone();
            _instanced = instanced;
        }

        private void Instance()
        {
            if (_instanced)
            {
                return;
            }
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i] != null)
                {
                    Material copy = new Material(_materials[i]);
                    copy.name = _materials[i].name + " (Instance)";
                    _materials[i] = copy;
                }
            }
            _instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }
}
