// Stands in for Unity's UI graphics (UnityEngine.UI Graphic, MaskableGraphic, Text, Image), not
// rebuilt: they hold their values and nothing is drawn. When a graphic changes (its text, being
// enabled) it builds its vertex list again in that frame's UI pass (the engine loop's OnFrame) and
// hands it to the mesh effects on its object, as the UI does before drawing. A change of the
// rectangle's size alone does not rebuild it.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        private static readonly List<Graphic> dirty = new List<Graphic>();
        private static bool hooked;

        private Color colorValue = Color.white;

        public Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>Has the vertex list built again in this frame's UI pass.</summary>
        public void SetVerticesDirty()
        {
            if (!hooked)
            {
                EngineLoop.OnFrame += RebuildDirty;
                hooked = true;
            }
            if (!dirty.Contains(this))
            {
                dirty.Add(this);
            }
        }

        protected override void OnEnable()
        {
            SetVerticesDirty();
        }

        /// <summary>Fills the vertex list: by default one quad over the rectangle.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Vector2 size = rectTransform.sizeDelta;
            vh.AddQuad(-size.x / 2f, size.y / 2f, size.x, size.y);
        }

        private static void RebuildDirty()
        {
            Graphic[] pending = dirty.ToArray();
            dirty.Clear();
            foreach (Graphic graphic in pending)
            {
                if (graphic != null && graphic.IsActive())
                {
                    graphic.Rebuild();
                }
            }
        }

        private void Rebuild()
        {
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
            {
                if (effect.IsActive())
                {
                    effect.ModifyMesh(vh);
                }
            }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// A label. Its vertex list holds one quad per visible character, laid out left to right from
    /// the top left corner of the rectangle, each character fontSize / 2 wide and fontSize high, a
    /// new row at each line break.
    /// </summary>
    public class Text : MaskableGraphic
    {
        private string textValue = "";

        public int fontSize = 14;

        public string text
        {
            get { return textValue; }
            set
            {
                string newValue = value ?? "";
                if (newValue == textValue)
                {
                    return;
                }
                textValue = newValue;
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            Vector2 size = rectTransform.sizeDelta;
            float left = -size.x / 2f;
            float x = left;
            float y = size.y / 2f;
            float width = fontSize / 2f;
            foreach (char c in textValue)
            {
                if (c == '\n')
                {
                    x = left;
                    y -= fontSize;
                    continue;
                }
                if (!char.IsWhiteSpace(c))
                {
                    vh.AddQuad(x, y, width, fontSize);
                }
                x += width;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }
}
