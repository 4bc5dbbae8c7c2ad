// Stand-in for TextMesh Pro's generated text data (TMP_TextInfo, TMP_CharacterInfo, TMP_MeshInfo,
// TMP_LinkInfo) and TMP_TextUtilities: no glyphs or meshes are generated, so the text holds no
// characters, meshes or links and no point ever falls on a link.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            TMP_MeshInfo[] copy = new TMP_MeshInfo[meshInfo.Length];
            for (int i = 0; i < meshInfo.Length; i++)
            {
                copy[i].vertices = (Vector3[])meshInfo[i].vertices?.Clone();
                copy[i].colors32 = (Color32[])meshInfo[i].colors32?.Clone();
                copy[i].uvs0 = (Vector2[])meshInfo[i].uvs0?.Clone();
                copy[i].uvs2 = (Vector2[])meshInfo[i].uvs2?.Clone();
            }
            return copy;
        }
    }

    public struct TMP_CharacterInfo
    {
        public int materialReferenceIndex;
        public int vertexIndex;
        public bool isVisible;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uvs0;
        public Vector2[] uvs2;
        public Color32[] colors32;
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string linkID;

        public string GetLinkID()
        {
            return linkID ?? string.Empty;
        }
    }

    public static class TMP_TextUtilities
    {
        // Returns the index of the link under the point, or -1; with no glyph geometry it is -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }
}
