// Stand-in for the Unity engine: renderers and sprites. Nothing is drawn; renderers hold their materials and
// report world bounds from their mesh or sprite.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materialList = new Material[0];
        MaterialPropertyBlock propertyBlock;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return materialList.Length > 0 ? materialList[0] : null; }
            set
            {
                if (materialList.Length == 0)
                {
                    materialList = new Material[1];
                }
                materialList[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materialList.Clone(); }
            set { materialList = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        /// <summary>This renderer's own copy of its first material, made on first use (as Unity does).</summary>
        public Material material
        {
            get { return Instance(0); }
            set { sharedMaterial = value; }
        }

        Material Instance(int index)
        {
            if (materialList.Length <= index)
            {
                Array.Resize(ref materialList, index + 1);
            }
            Material m = materialList[index];
            if (m != null && m.owner == this)
            {
                return m;
            }
            Material instance = m != null ? new Material(m) : new Material(Shader.Find("Standard")) { name = "Default-Material" };
            instance.name += " (Instance)";
            instance.owner = this;
            materialList[index] = instance;
            return instance;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = new MaterialPropertyBlock();
            if (properties != null)
            {
                propertyBlock.vectors = new Dictionary<int, Vector4>(properties.vectors);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.vectors = propertyBlock != null ? new Dictionary<int, Vector4>(propertyBlock.vectors) : new Dictionary<int, Vector4>();
        }

        /// <summary>The world box around the object's mesh, or around a unit box at the transform when it has none.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    world.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? -e.x : e.x, (i & 2) != 0 ? -e.y : e.y, (i & 4) != 0 ? -e.z : e.z)));
                }
                return world;
            }
        }

        internal virtual Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        /// <summary>The sprite's size (its rect over pixelsPerUnit), or a unit square when there is no sprite.</summary>
        internal override Bounds LocalBounds()
        {
            return sprite != null ? sprite.bounds : new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
        }
    }

    public sealed class Sprite : Object
    {
        Rect spriteRect = new Rect(0f, 0f, 100f, 100f);
        Vector2 spritePivot = new Vector2(50f, 50f);
        float unitPixels = 100f;

        Sprite()
        {
        }

        /// <summary>Local bounds in world units around the pivot (0.2 deep, as Unity's sprite bounds are).</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(spriteRect.width / unitPixels, spriteRect.height / unitPixels);
                Vector2 centre = new Vector2((spriteRect.width * 0.5f - spritePivot.x) / unitPixels, (spriteRect.height * 0.5f - spritePivot.y) / unitPixels);
                return new Bounds(new Vector3(centre.x, centre.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }
    }
}
