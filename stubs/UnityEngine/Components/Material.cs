// Stand-in for UnityEngine's Material, Texture and Texture2D: named properties kept, nothing is drawn (engine stand-in, see DESIGN.md).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // The dictionaries are never changed in place, only replaced, so a copy made by Instantiate can share them safely.
        private Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private int queue = 2000;

        /// <summary>
        /// Unity has no parameterless constructor; a material there is made from a shader or copied
        /// from another material.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = source.colors;
            floats = source.floats;
            queue = source.queue;
        }

        public int renderQueue
        {
            get { return queue; }
            set { queue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value)
        {
            colors = new Dictionary<string, Color>(colors) { [propertyName] = value };
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.clear;
        }

        public void SetFloat(string propertyName, float value)
        {
            floats = new Dictionary<string, float>(floats) { [propertyName] = value };
        }

        public float GetFloat(string propertyName)
        {
            float f;
            return floats.TryGetValue(propertyName, out f) ? f : 0f;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
