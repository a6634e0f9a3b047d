/*
 * Draws a tinted, offset, resizable shadow behind UI text. ModifyMesh takes the triangle stream in
 * groups of six vertices. It resizes each group by size around the mean of its first four vertices
 * and copies the resized groups into shadowVerts. ApplyShadow then appends untouched duplicates to
 * shadowVerts and overwrites the originals with the offset, tinted shadow. After that the text
 * vertices are scaled back to their own size, and both streams replace the mesh. For best-fit text
 * the offset shrinks with the font size chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextShadow : BaseMeshEffect
{
    /// <summary>
    /// Defaults to half-transparent black.
    /// </summary>
    [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f) ;
    [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
	/// <summary>
	/// Factor each glyph group is resized by before it is copied; 1 keeps the shadow the same size
	/// as the text.
	/// </summary>
	[SerializeField] private float size = 1;
    [SerializeField] private bool m_UseGraphicAlpha = true;

    public Color effectColor
    {
        get { return m_EffectColor; }
        set
        {
            m_EffectColor = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public Vector2 effectDistance
    {
        get { return m_EffectDistance; }
        set
        {
            // Each axis is clamped to the range -600..600 before comparing, so clamping to the
            // current value does not dirty the mesh.
            if (value.x > 600)
                value.x = 600;
            if (value.x < -600)
                value.x = -600;

            if (value.y > 600)
                value.y = 600;
            if (value.y < -600)
                value.y = -600;

            if (m_EffectDistance == value)
                return;

            m_EffectDistance = value;

            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public bool useGraphicAlpha
    {
        get { return m_UseGraphicAlpha; }
        set
        {
            m_UseGraphicAlpha = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    /// <summary>
    /// Appends copies of the vertices in start..end and overwrites the originals with the shifted,
    /// recolored shadow, so the shadow sits before the copies in the list.
    /// </summary>
    protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
    {
        UIVertex vt;

        // Capacity is doubled up front so the Adds in the loop do not reallocate mid-copy.
        var neededCpacity = verts.Count * 2;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        for (int i = start; i < end; ++i)
        {
            vt = verts[i];
            verts.Add(vt);

            Vector3 v = vt.position;
            v.x += x;
            v.y += y;
            vt.position = v;
            var newColor = color;
            if (m_UseGraphicAlpha)
                newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
            vt.color = newColor;
            verts[i] = vt;
        }
    }

    /// <summary>
    /// Makes the same capacity check, then does all the work in ApplyShadowZeroAlloc.
    /// </summary>
    protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
    {
        var neededCpacity = verts.Count * 2;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;
        ApplyShadowZeroAlloc(verts, color, start, end, x, y);
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        // An inactive effect leaves the mesh as it is.
        if (!IsActive())
            return;

        var verts = new List<UIVertex>();
		var shadowVerts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        var text = GetComponent<Text>();
        float scale = 1f;
        if (text && text.resizeTextForBestFit)
            scale = ((float)text.cachedTextGenerator.fontSizeUsedForBestFit) / (text.resizeTextMaxSize - 1);

        float x = effectDistance.x * scale;
        float y = effectDistance.y * scale;

		// The stream is read six vertices at a time; each group is moved about the mean of its
		// first four vertices.
		for(int i = 0; i < verts.Count; i+=6)
		{
			Vector3 average =
				verts[i  ].position*0.25f +
				verts[i+1].position*0.25f +
				verts[i+2].position*0.25f +
				verts[i+3].position*0.25f;

			UIVertex a = verts[i];
			UIVertex b = verts[i+1];
			UIVertex c = verts[i+2];
			UIVertex d = verts[i+3];
			UIVertex e = verts[i+4];
			UIVertex f = verts[i+5];

			a.position = ((a.position - average) * size) + average;
			b.position = ((b.position - average) * size) + average;
			c.position = ((c.position - average) * size) + average;
			d.position = ((d.position - average) * size) + average; 
			e.position = ((e.position - average) * size) + average;
			f.position = ((f.position - average) * size) + average;

			verts[i] = a;
			verts[i+1] = b;
			verts[i+2] = c;
			verts[i+3] = d;
			verts[i+4] = e;
			verts[i+5] = f;

			// Copied before positions are restored, so shadowVerts keeps the size-scaled positions.
			for(int j = 0; j < 6; j++)
			{
				UIVertex v;
				v = new UIVertex();
				v.color = verts[i+j].color;
				v.normal = verts[i+j].normal;
				v.position = verts[i+j].position;
				v.tangent = verts[i+j].tangent;
				v.uv0 = verts[i+j].uv0;
				v.uv1 = verts[i+j].uv1;
				shadowVerts.Add(v);
			}
		}

		var start = 0;
		// shadowVerts has as many vertices as verts, so this range covers all of it.
		ApplyShadow(shadowVerts, effectColor, start, verts.Count, x, y);

		// Clearing drops the original mesh, so only the two streams added below remain.
		vh.Clear();

		for(int i = 0; i < verts.Count; i+=6)
		{
			// The mean of the first four resized vertices equals the earlier mean, so dividing by
			// size returns each group to its original positions.
			Vector3 average =
				verts[i  ].position*0.25f +
				verts[i+1].position*0.25f +
				verts[i+2].position*0.25f +
				verts[i+3].position*0.25f;

			UIVertex a = verts[i];
			UIVertex b = verts[i+1];
			UIVertex c = verts[i+2];
			UIVertex d = verts[i+3];
			UIVertex e = verts[i+4];
			UIVertex f = verts[i+5];

			// Example: with size 1.2, a vertex resized to 12 units from the mean returns to 10.
			a.position = ((a.position - average) / size) + average;
			b.position = ((b.position - average) / size) + average;
			c.position = ((c.position - average) / size) + average;
			d.position = ((d.position - average) / size) + average; 
			e.position = ((e.position - average) / size) + average;
			f.position = ((f.position - average) / size) + average;

			verts[i] = a;
			verts[i+1] = b;
			verts[i+2] = c;
			verts[i+3] = d;
			verts[i+4] = e;
			verts[i+5] = f;
		}

		// Later triangles draw over earlier ones. The tinted copies go first, then the scaled
		// copies appended to shadowVerts, then the restored text on top.
		vh.AddUIVertexTriangleStream(shadowVerts);
		vh.AddUIVertexTriangleStream(verts);
    }
}
