// Stand-in for Vectrosity's VectorLine (with LineType and Joins): a line's points and settings are kept;
// nothing is rendered, Draw only marks the line drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous
    }

    public enum Joins
    {
        Fill
    }

    public class VectorLine
    {
        public string name;
        public List<Vector2> points2;
        public List<Vector3> points3;
        public Texture texture;
        public float lineWidth;
        public LineType lineType;
        public bool continuousTexture = true;
        public Material material;
        public Joins joins;
        public int layer;
        public Canvas canvas;
        public bool drawn;
        public bool drawAuto;
        public bool destroyed;

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType)
        {
            this.name = name;
            points2 = points;
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
        }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType)
        {
            this.name = name;
            points3 = points;
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
        }

        public void SetCanvas(Canvas canvas)
        {
            this.canvas = canvas;
        }

        public void Draw()
        {
            drawn = true;
        }

        public void Draw3D()
        {
            drawn = true;
        }

        public void Draw3DAuto()
        {
            drawn = true;
            drawAuto = true;
        }

        public static void Destroy(ref VectorLine line)
        {
            Destroy(new[] { line });
            line = null;
        }

        /// <summary>
        /// Only the flags are reset here, while Vectrosity's Destroy also removes the line's
        /// GameObject, which this stub never makes.
        /// </summary>
        public static void Destroy(VectorLine[] lines)
        {
            foreach (VectorLine line in lines)
                if (line != null)
                {
                    line.destroyed = true;
                    line.drawn = false;
                    line.drawAuto = false;
                }
        }
    }
}
