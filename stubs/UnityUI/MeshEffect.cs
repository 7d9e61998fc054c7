// Stands in for Unity's UI mesh editing (UnityEngine.UI BaseMeshEffect and VertexHelper,
// UnityEngine.UIVertex), not rebuilt: a graphic's vertices and triangles as plain lists.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.UI
{
    /// <summary>The vertices of one graphic and the triangles over them (three indices each).</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount
        {
            get { return vertices.Count; }
        }

        public int currentIndexCount
        {
            get { return indices.Count; }
        }

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void AddVert(UIVertex vertex)
        {
            vertices.Add(vertex);
        }

        public void AddTriangle(int index0, int index1, int index2)
        {
            indices.Add(index0);
            indices.Add(index1);
            indices.Add(index2);
        }

        /// <summary>
        /// Replaces the list's contents with one vertex per triangle corner, in triangle order, so
        /// it ends up currentIndexCount long.
        /// </summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in indices)
            {
                stream.Add(vertices[index]);
            }
        }

        // A rectangle with its top left corner at (left, top): corners top left, top right,
        // bottom right, bottom left, as two triangles.
        internal void AddQuad(float left, float top, float width, float height)
        {
            int first = vertices.Count;
            AddVert(new UIVertex { position = new Vector3(left, top, 0f) });
            AddVert(new UIVertex { position = new Vector3(left + width, top, 0f) });
            AddVert(new UIVertex { position = new Vector3(left + width, top - height, 0f) });
            AddVert(new UIVertex { position = new Vector3(left, top - height, 0f) });
            AddTriangle(first, first + 1, first + 2);
            AddTriangle(first + 2, first + 3, first);
        }
    }

    /// <summary>
    /// A component that edits the vertex list of the graphic on its object each time that list is
    /// built.
    /// </summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);

        protected override void OnEnable()
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }
    }
}
