/*
 * Highlights links in a TextMeshProUGUI text while the pointer is over it and drives a tooltip for
 * links whose ID is "event". OnPointerEnter and OnPointerExit set isHoveringObject. While it is
 * true, each LateUpdate hit-tests the mouse against the links. Entering a new link tints its
 * vertex colors and calls evPrevUI.SetTooltip. Leaving all links, or the text, calls
 * TacticalGUIManager.tgm.mmttp.HideTooltip and rewrites the link colors through RestoreBlackText.
 * m_selectedLink is the state these paths share. A separate text-changed listener keeps a snapshot
 * of the mesh arrays that RestoreCachedVertexAttributes copies back from.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// RequireComponent ensures a TextMeshProUGUI sits on the same GameObject; Awake reads it into
/// m_TextMeshPro, and every other method indexes that component's textInfo.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class HoverTextLink : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// SetTooltip is called on this when the pointer first lands on an "event" link; no code in
    /// this class assigns it.
    /// </summary>
    public EventPreventionPanelUI evPrevUI; 
    private TextMeshProUGUI m_TextMeshPro;
    private Canvas m_Canvas;
    private Camera m_Camera;

    private int m_selectedWord = -1;
    /// <summary>
    /// Index into textInfo.linkInfo of the link currently selected, or -1 for none; LateUpdate,
    /// OnPointerExit and the restore calls all key off this value.
    /// </summary>
    private int m_selectedLink = -1;
    private int m_lastIndex = -1;

    /// <summary>
    /// Set true by OnPointerEnter and false by OnPointerExit; LateUpdate only hit-tests links while
    /// it is true.
    /// </summary>
    private bool isHoveringObject;
    private Matrix4x4 m_matrix;


    /// <summary>
    /// Snapshot of the text's mesh arrays taken whenever this component's text changes. It stays
    /// null until the text has changed at least once while enabled.
    /// </summary>
    private TMP_MeshInfo[] m_cachedMeshInfoVertexData;

    private void Awake ()
    {
        // Get a reference to the text component.
        m_TextMeshPro = gameObject.GetComponent(typeof(TextMeshProUGUI)) as TextMeshProUGUI;
        // Get a reference to the Canvas
        m_Canvas = gameObject.GetComponentInParent<Canvas>();

        // Get a reference to the camera if Canvas Render Mode is not ScreenSpace Overlay.
        if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay){
            // In overlay mode the hit-test and rect utilities take a null camera;
            // GetComponentInParent must find a Canvas, or the renderMode read throws.
            m_Camera = null;
        }else {
            m_Camera = m_Canvas.worldCamera;
        }
    }

    void ON_TEXT_CHANGED(Object obj)
    {
        // TEXT_CHANGED_EVENT is raised for every TMP text object, so only changes to this
        // component refresh the cache.
        if (obj == m_TextMeshPro)
        {
            m_cachedMeshInfoVertexData = m_TextMeshPro.textInfo.CopyMeshInfoVertexData();
        }
    }

    void OnEnable()
    {
        // Subscribing here and removing in OnDisable keeps the static event from calling into a
        // disabled or destroyed component.
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }

    void OnDisable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
    }

    /// <summary>
    /// Holds the array reference returned by SetLinkToColor when an "event" link is tinted.
    /// </summary>
    UnityEngine.Color32[] originalColors;

    /// <summary>
    /// Each frame this reconciles the link under the mouse with m_selectedLink: entering a new link
    /// selects it, being over no link restores colors and hides the tooltip, and lost hover
    /// restores any selected link.
    /// </summary>
    void LateUpdate()        
    {
        if (isHoveringObject)
        {
            // Check if Mouse intersects any link.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(m_TextMeshPro, Input.mousePosition, m_Camera);
            // Keeps the selection from before this frame so the restore branch below can undo the
            // link just left.
            int previousLink = m_selectedLink;
            // Together with the next test, this keeps m_selectedLink only when the mouse is over
            // the same link as before and clears it otherwise. For example, moving from link 2 to
            // link 3 clears it to -1, so the test below selects 3.
            if (linkIndex == -1 && m_selectedLink != -1) // No longer intersecting a link.
            {
                m_selectedLink = -1;
            }
            else if (linkIndex != m_selectedLink) { m_selectedLink = -1; }
            // True only for a link not already selected, so tinting and SetTooltip happen once per
            // entry rather than every frame.
            if (linkIndex != -1 && linkIndex != m_selectedLink)
            {
                m_selectedLink = linkIndex;

                TMP_LinkInfo linkInfo = m_TextMeshPro.textInfo.linkInfo[linkIndex];
                Vector3 worldPointInRectangle;
                // Gives the pointer's world-space point on the text's rect plane, using m_Camera
                // as the hit-test does.
                RectTransformUtility.ScreenPointToWorldPointInRectangle(m_TextMeshPro.rectTransform, Input.mousePosition, m_Camera, out worldPointInRectangle);

                // Only links with ID "event" are tinted and get a tooltip; other links are still
                // recorded in m_selectedLink.
                if(linkInfo.GetLinkID() == "event")
                {

                        originalColors = SetLinkToColor(linkInfo);
                        evPrevUI.SetTooltip();
                        
                }
            }
            else if(m_selectedLink == -1 && m_TextMeshPro.textInfo.linkInfo.Length > 0)
            {
                // Reached only when the pointer is over no link and the text has links, and it
                // repeats on every such frame. The first frame restores the link just left; later
                // frames, where previousLink is -1, restore link 0.
                TacticalGUIManager.tgm.mmttp.HideTooltip();
                try{
                    RestoreBlackText(m_TextMeshPro.textInfo.linkInfo[previousLink != -1 ? previousLink : 0]);
                }
                catch(System.Exception e){
                    // Any exception from the linkInfo or characterInfo lookups is logged and the
                    // frame continues, for example an index past arrays rebuilt by a text change.
                    Debug.Log(e);
                }
                m_selectedLink = -1;
            }
        }
        else
        {
            // With hover off, a link still selected is restored and the tooltip hidden once, then
            // the selection is cleared so this does not repeat.
            if (m_selectedLink != -1)
            {
                TacticalGUIManager.tgm.mmttp.HideTooltip();
                try{
                    RestoreBlackText(m_TextMeshPro.textInfo.linkInfo[m_selectedLink]);
                }
                catch(System.Exception e){
                    Debug.Log(e);
                }
                m_selectedLink = -1;
            }
        }
    }

    /// <summary>
    /// Scales the vertex colors of each visible character in the link by 0.5 through Tint, then
    /// uploads the mesh. For example, a channel of 200 becomes 100. Returns the colors32 array of
    /// the last character's mesh, or a new one-element array when linkTextLength is 0.
    /// </summary>
    UnityEngine.Color32[] SetLinkToColor(TMP_LinkInfo linkInfo)
    {
        UnityEngine.Color32[] tmpC = new UnityEngine.Color32[1];
        for (int i = 0; i < linkInfo.linkTextLength; i++)
        {
            int characterIndex = linkInfo.linkTextfirstCharacterIndex + i;

            // Get the index of the material / sub text object used by this character.
            int meshIndex = m_TextMeshPro.textInfo.characterInfo[characterIndex].materialReferenceIndex;
            var currentCharInfo = m_TextMeshPro.textInfo.characterInfo[characterIndex];
            // Get the index of the first vertex of this character.
            int vertexIndex = currentCharInfo.vertexIndex;

            // Get a reference to the meshInfo of the sub text object used by the character.
            UnityEngine.Color32[] vertexColors = m_TextMeshPro.textInfo.meshInfo[meshIndex].colors32;
            // This is the live mesh array itself, not a copy, so it reflects later edits to those
            // colors.
            tmpC = vertexColors;
            // The color comes from the character's first vertex and is written to all four, so any
            // gradient across the quad is flattened.
            UnityEngine.Color32 c = vertexColors[vertexIndex].Tint(0.5f);
            // Set the color values of each vertex that makes up the character.
            if (currentCharInfo.isVisible)
            {
                // Each character is a quad of four consecutive vertices starting at vertexIndex;
                // characters with isVisible false are skipped.
                vertexColors[vertexIndex] = c;
                vertexColors[vertexIndex + 1] = c;
                vertexColors[vertexIndex + 2] = c;
                vertexColors[vertexIndex + 3] = c;
            }
        }

        // Update Geometry
        m_TextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        return tmpC;
    }

    /// <summary>
    /// Rewrites the four vertex colors of each visible character in the link with one color, then
    /// uploads the mesh. characterInfo is indexed from linkTextfirstCharacterIndex, so linkInfo
    /// must come from the current textInfo.
    /// </summary>
    void RestoreBlackText(TMP_LinkInfo linkInfo)
    {
        for (int i = 0; i < linkInfo.linkTextLength; i++)
        {
            int characterIndex = linkInfo.linkTextfirstCharacterIndex + i;

            // Get the index of the material / sub text object used by this character.
            int meshIndex = m_TextMeshPro.textInfo.characterInfo[characterIndex].materialReferenceIndex;
            var currentCharInfo = m_TextMeshPro.textInfo.characterInfo[characterIndex];
            // Get the index of the first vertex of this character.
            int vertexIndex = currentCharInfo.vertexIndex;

            // Get a reference to the meshInfo of the sub text object used by the character.
            UnityEngine.Color32[] vertexColors = m_TextMeshPro.textInfo.meshInfo[meshIndex].colors32;
            // The color is derived from vertex 0 of the character's mesh, not from this character,
            // scaled by 255 through Tint.
            UnityEngine.Color32 c = vertexColors[0].Tint(255);
            // Set the color values of each vertex that makes up the character.
            if (currentCharInfo.isVisible)
            {
                vertexColors[vertexIndex] = c;
                vertexColors[vertexIndex + 1] = c;
                vertexColors[vertexIndex + 2] = c;
                vertexColors[vertexIndex + 3] = c;
            }
        }

        // Update Geometry
        m_TextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
    }

    /// <summary>
    /// Copies one character's quad from m_cachedMeshInfoVertexData back into the live mesh:
    /// positions, colors, uv0 and uv2. It then copies the last quad of that mesh the same way and
    /// uploads all vertex data. The cache must already be filled by ON_TEXT_CHANGED.
    /// </summary>
    void RestoreCachedVertexAttributes(int index)
    {
        // Returns early for -1 or any index past characterCount - 1.
        if (index == -1 || index > m_TextMeshPro.textInfo.characterCount - 1) return;

        // Get the index of the mesh used by this character.
        int meshIndex = m_TextMeshPro.textInfo.characterInfo[index].materialReferenceIndex;

        int vertexIndex = m_TextMeshPro.textInfo.characterInfo[index].vertexIndex;

        // Restore Vertices
        Vector3[] src_vertices = m_cachedMeshInfoVertexData[meshIndex].vertices;
        Vector3[] dst_vertices = m_TextMeshPro.textInfo.meshInfo[meshIndex].vertices;
        dst_vertices[vertexIndex + 0] = src_vertices[vertexIndex + 0];
        dst_vertices[vertexIndex + 1] = src_vertices[vertexIndex + 1];
        dst_vertices[vertexIndex + 2] = src_vertices[vertexIndex + 2];
        dst_vertices[vertexIndex + 3] = src_vertices[vertexIndex + 3];

        // Restore Vertex Colors
        UnityEngine.Color32[] src_colors = m_TextMeshPro.textInfo.meshInfo[meshIndex].colors32;
        // src_colors is the live mesh and dst_colors the cache, so colors flow from cache into the
        // live mesh, like the other attributes.
        UnityEngine.Color32[] dst_colors = m_cachedMeshInfoVertexData[meshIndex].colors32;

        src_colors[vertexIndex + 0] = dst_colors[vertexIndex + 0];
        src_colors[vertexIndex + 1] = dst_colors[vertexIndex + 1];
        src_colors[vertexIndex + 2] = dst_colors[vertexIndex + 2];
        src_colors[vertexIndex + 3] = dst_colors[vertexIndex + 3];

        // Restore UVS0
        Vector2[] src_uv0s = m_cachedMeshInfoVertexData[meshIndex].uvs0;
        Vector2[] dst_uv0s = m_TextMeshPro.textInfo.meshInfo[meshIndex].uvs0;
        dst_uv0s[vertexIndex + 0] = src_uv0s[vertexIndex + 0];
        dst_uv0s[vertexIndex + 1] = src_uv0s[vertexIndex + 1];
        dst_uv0s[vertexIndex + 2] = src_uv0s[vertexIndex + 2];
        dst_uv0s[vertexIndex + 3] = src_uv0s[vertexIndex + 3];

        // Restore UVS2
        Vector2[] src_uv2s = m_cachedMeshInfoVertexData[meshIndex].uvs2;
        Vector2[] dst_uv2s = m_TextMeshPro.textInfo.meshInfo[meshIndex].uvs2;
        dst_uv2s[vertexIndex + 0] = src_uv2s[vertexIndex + 0];
        dst_uv2s[vertexIndex + 1] = src_uv2s[vertexIndex + 1];
        dst_uv2s[vertexIndex + 2] = src_uv2s[vertexIndex + 2];
        dst_uv2s[vertexIndex + 3] = src_uv2s[vertexIndex + 3];


        // Restore last character's vertices as well
        int lastIndex = (src_vertices.Length / 4 - 1) * 4;

        dst_vertices[lastIndex + 0] = src_vertices[lastIndex + 0];
        dst_vertices[lastIndex + 1] = src_vertices[lastIndex + 1];
        dst_vertices[lastIndex + 2] = src_vertices[lastIndex + 2];
        dst_vertices[lastIndex + 3] = src_vertices[lastIndex + 3];

        // The same cache-to-live copy for the last quad's colors, followed by uv0 and uv2.
        dst_colors = m_cachedMeshInfoVertexData[meshIndex].colors32;
        UnityEngine.Color32[] dst_colors2 = m_TextMeshPro.textInfo.meshInfo[meshIndex].colors32;

        dst_colors2[lastIndex + 0] = dst_colors[lastIndex + 0];
        dst_colors2[lastIndex + 1] = dst_colors[lastIndex + 1];
        dst_colors2[lastIndex + 2] = dst_colors[lastIndex + 2];
        dst_colors2[lastIndex + 3] = dst_colors[lastIndex + 3];

        dst_uv0s = m_cachedMeshInfoVertexData[meshIndex].uvs0;
        Vector2[] dst_uv0s2 = m_TextMeshPro.textInfo.meshInfo[meshIndex].uvs0;
        dst_uv0s2[lastIndex + 0] = dst_uv0s[lastIndex + 0];
        dst_uv0s2[lastIndex + 1] = dst_uv0s[lastIndex + 1];
        dst_uv0s2[lastIndex + 2] = dst_uv0s[lastIndex + 2];
        dst_uv0s2[lastIndex + 3] = dst_uv0s[lastIndex + 3];

        dst_uv2s = m_cachedMeshInfoVertexData[meshIndex].uvs2;
        Vector2[] dst_uv2s2 = m_TextMeshPro.textInfo.meshInfo[meshIndex].uvs2;
        dst_uv2s2[lastIndex + 0] = dst_uv2s[lastIndex + 0];
        dst_uv2s2[lastIndex + 1] = dst_uv2s[lastIndex + 1];
        dst_uv2s2[lastIndex + 2] = dst_uv2s[lastIndex + 2];
        dst_uv2s2[lastIndex + 3] = dst_uv2s[lastIndex + 3];

        // Restore Vertex Attributes
        m_TextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
    }

    /// <summary>
    /// Method is called when the pointer enters the text.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only flags hover; hit-testing and tinting happen in the next LateUpdate.
        isHoveringObject = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        // Hides the tooltip and restores the selected link, or link 0 when none is selected,
        // without LateUpdate's try/catch. Clearing hover afterwards stops LateUpdate's
        // hit-testing.
        TacticalGUIManager.tgm.mmttp.HideTooltip();

        if (m_selectedLink != -1)
        {
            RestoreBlackText(m_TextMeshPro.textInfo.linkInfo[m_selectedLink]);
            m_selectedLink = -1;
        }
        else
        {
            if (m_TextMeshPro.textInfo.linkInfo.Length > 0)
                RestoreBlackText(m_TextMeshPro.textInfo.linkInfo[0]);
        }
        isHoveringObject = false;
    }

}
