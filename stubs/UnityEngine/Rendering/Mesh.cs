// Stand-in for the Unity engine: Mesh and MeshFilter. A mesh holds its vertex data and computes its bounds;
// after UploadMeshData(true) its data can no longer be written from script, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] vertexList = new Vector3[0];
        Vector2[] uvList = new Vector2[0];
        int[] triangleList = new int[0];
        bool readable = true;

        public Mesh()
        {
        }

        public Bounds bounds { get; set; }

        bool Access(string channel)
        {
            if (!readable)
            {
                Debug.LogError("Not allowed to access " + channel + " on mesh '" + name + "' (isReadable is false; Read/Write must be enabled in import settings)");
            }
            return readable;
        }

        /// <summary>Clears the vertex data; the mesh stays as readable as it was.</summary>
        public void Clear()
        {
            vertexList = new Vector3[0];
            uvList = new Vector2[0];
            triangleList = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            if (Access("vertices"))
            {
                vertexList = inVertices.ToArray();
            }
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0 && Access("uv"))
            {
                uvList = uvs.ToArray();
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (Access("triangles"))
            {
                triangleList = (int[])triangles.Clone();
            }
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            SetTriangles(triangles.ToArray(), submesh);
        }

        public void RecalculateBounds()
        {
            if (vertexList.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(vertexList[0], Vector3.zero);
            foreach (Vector3 v in vertexList)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        /// <summary>Passing true frees the script's copy: the mesh is no longer readable.</summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
            if (markNoLongerReadable)
            {
                readable = false;
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }
}
