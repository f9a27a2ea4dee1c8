/*
 * Plays sprites cut from a TextureAtlas XML whose SubTexture entries give each frame's rectangle,
 * trim padding and optional pivot, sizing the quad per frame instead of using a fixed grid.
 * FromXML fills the serialized m_frames, m_framePadding and m_animSequences from the atlas,
 * building sequences from runs of equal names and keeping the mode and trigger of same-id
 * sequences already set. At Awake the component removes any existing MeshRenderer, maps each frame
 * index to its sequence and builds its own quad on a child object. ShowFrame then resizes and
 * positions the quad through UpdateVertexArray and sets its UVs from m_frames.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;

public class StarlingSpriteAnimation : SpriteAnimation
{
   [Serializable]
   public class StarlingSequence : SpriteAnimation.Sequence
   {
      /// <summary>
      /// Pivot in texture-normalized units (pixels divided by m_textureSize), used only with
      /// Origin.PerSequence.
      /// </summary>
      public Vector2 pivotPoint = Vector2.zero;
   }

   public Material m_material;
   /// <summary>
   /// Atlas width in pixels, used to normalize and de-normalize coordinates; a value of zero or
   /// less is replaced by the material texture's width when a frame is parsed or built.
   /// </summary>
   public float m_textureSize = 2048;
   /// <summary>
   /// Pixels per world unit: a 256-pixel-wide frame at 256 becomes a quad one unit wide.
   /// </summary>
   public float m_pixelsPerUnit = 256;
   public Origin m_pivot = Origin.Bottom;
   public StarlingSequence[] m_animSequences;

   /// <summary>
   /// Frame index to its owning sequence, for PerSequence pivots; where ranges overlap, the later
   /// sequence wins.
   /// </summary>
   private Dictionary<int, StarlingSequence> m_frameToSequence;
   [HideInInspector]
   public Rect[] m_frames;
   [HideInInspector]
   public Rect[] m_framePadding;
   [HideInInspector]
   public string m_importPath;

   //Derived
   private int m_currentFrame;
   private Vector3[] m_verts;

   public enum Origin
   {
      TopLeft,
      Top,
      TopRight,
      Left,
      Center,
      Right,
      BottomLeft,
      Bottom,
      BottomRight,

      /// <summary>
      /// Anchors each frame at its sequence's atlas pivot plus its trim offset instead of at a
      /// fixed point.
      /// </summary>
      PerSequence
   }

   public override void Awake()
   {
      // base.Awake allocates m_uvs and m_colors, which CreateRenderer hands to the new mesh, so it
      // has to run first.
      base.Awake();

      m_currentFrame = -1;
      m_verts = new Vector3[4];

      // Destroy is deferred to the end of the frame and removes only the renderer component, not
      // its object or MeshFilter.
      MeshRenderer oldRenderer = m_renderer == null ? (MeshRenderer)GetComponentInChildren<MeshRenderer>() : m_renderer;
      if (oldRenderer != null)
      {
         Destroy(oldRenderer);
      }

      m_frameToSequence = new Dictionary<int, StarlingSequence>();
      // m_animSequences must be non-null here, and each start to end range must index into
      // m_frames for ShowFrame to work.
      foreach (StarlingSequence s in m_animSequences)
      {
         for (int i = s.start; i <= s.end; ++i)
         {
            m_frameToSequence[i] = s;
         }
      }

      CreateRenderer();
   }

   public override void ToXML(string path)
   {
      Debug.LogWarning("ToXML Method Not Implemented");
   }
   public override void FromXML(string path)
   {
      if (string.IsNullOrEmpty(path))
      {
         return;
      }

      XmlDocument doc = new XmlDocument();
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.IgnoreComments = true;
      settings.IgnoreWhitespace = true;
      using XmlReader reader = XmlReader.Create(path, settings);
      doc.Load(reader);

      List<StarlingSequence> seqList = new List<StarlingSequence>();
      List<Rect> rectList = new List<Rect>();
      List<Rect> paddingList = new List<Rect>();

      XmlNodeList nodeList = doc.SelectNodes("TextureAtlas/SubTexture");

      StarlingSequence currSeq = null;
      foreach (XmlNode node in nodeList)
      {
         // The id is the name's first space-separated token, and when that holds an '@', only the
         // part after the first '@': "hero@run 0003" gives "run".
         string id = XMLHelper.GetAttributeString(node, "name", string.Empty).Split(' ')[0];
         id = id.Contains("@") ? id.Split('@')[1] : id;

         bool usesPivot = node.Attributes["pivotX"] != null && node.Attributes["pivotY"] != null;
         float x = 0;
         float y = 0;
         if (usesPivot)
         {
            x = XMLHelper.GetAttributeFloat(node, "pivotX", 0.0f);
            y = XMLHelper.GetAttributeFloat(node, "pivotY", 0.0f);
         }

         // Consecutive SubTextures with the same id form one sequence, and a change of name closes
         // the current one at the previous frame; a name that returns later starts a second
         // sequence with the same id, which base.Awake reports as a duplicate.
         if (currSeq == null)
         {
            currSeq = new StarlingSequence();
            currSeq.id = id;
            // Start is the index this SubTexture's rect is about to get in rectList.
            currSeq.start = rectList.Count;
         }
         else if (currSeq.id != id)
         {
            currSeq.end = rectList.Count - 1;
            seqList.Add(currSeq);

            currSeq = new StarlingSequence();
            currSeq.id = id;
            currSeq.start = rectList.Count;
         }

         rectList.Add(ParseFrame(node));
         paddingList.Add(ParseFramePadding(node));

         // The last pivot given in a sequence overrides earlier ones; it is scaled after
         // ParseFrame has settled the texture size.
         if (currSeq != null && usesPivot)
         {
            currSeq.pivotPoint = new Vector2(x, y) / m_textureSize;
         }
      }
      if (currSeq != null)
      {
         currSeq.end = rectList.Count - 1;
         seqList.Add(currSeq);
      }

      // Sequences built from the atlas default to CLAMPED with trigger -1; the first configured
      // sequence with the same id passes on its mode and trigger, so they survive a re-import.
      foreach (SpriteAnimation.Sequence seq in seqList)
      {
         if (m_animSequences != null && m_animSequences.Length > 0)
         {
            for (int i = 0; i < m_animSequences.Length; ++i)
            {
               if (m_animSequences[i].id == seq.id)
               {
                  seq.mode = m_animSequences[i].mode;
                  seq.trigger = m_animSequences[i].trigger;
                  break;
               }
            }
         }
      }

      // The imported arrays replace the previous ones entirely.
      m_animSequences = seqList.ToArray();
      m_frames = rectList.ToArray();
      m_framePadding = paddingList.ToArray();

      // With a single sequence it becomes the auto-play sequence; with more, m_autoPlay keeps its
      // previous value.
      if (m_animSequences.Length == 1)
      {
         m_autoPlay = m_animSequences[0].id;
      }

      Debug.Log(string.Format("Imported sprite animation from '{0}'.", path));
   }

   protected override void ShowFrame(int index)
   {
      if (m_mesh == null)
      {
         return;
      }

      // Fires the trigger callback when the frame's offset from the current sequence's start
      // equals its trigger.
      if (m_triggerCallback != null && m_sequenceQueue != null && m_sequenceQueue.Peek() != null && m_sequenceQueue.Peek().trigger == index - m_sequenceQueue.Peek().start)
      {
         m_triggerCallback(this, m_sequenceQueue.Peek().id);
      }

      // Vertices are rebuilt first because trimmed frames differ in size; the UVs then cover the
      // same corners.
      UpdateVertexArray(index);

      Rect r = m_frames[index];
      m_uvs[0].x = r.x;
      m_uvs[0].y = r.y;

      m_uvs[1].x = r.x + r.width;
      m_uvs[1].y = r.y;

      m_uvs[2].x = r.x;
      m_uvs[2].y = r.y + r.height;

      m_uvs[3].x = r.x + r.width;
      m_uvs[3].y = r.y + r.height;

      m_mesh.uv = m_uvs;
      // Recorded after the mesh update, so it holds the index currently on screen.
      m_currentFrame = index;
   }

   protected override Sequence[] GetSequences() { return m_animSequences; }

   //Importer Methods
   private void ImportFrameData(string path)
   {
      if (string.IsNullOrEmpty(path))
      {
         return;
      }

      XmlDocument doc = new XmlDocument();
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.IgnoreComments = true;
      settings.IgnoreWhitespace = true;
      using XmlReader reader = XmlReader.Create(path, settings);
      doc.Load(reader);

      List<Rect> rectList = new List<Rect>();
      List<Rect> paddingList = new List<Rect>();

      XmlNodeList nodeList = doc.SelectNodes("TextureAtlas/SubTexture");
      foreach (XmlNode node in nodeList)
      {
         rectList.Add(ParseFrame(node));
         paddingList.Add(ParseFramePadding(node));
      }

      m_frames = rectList.ToArray();
      m_framePadding = paddingList.ToArray();

      Debug.Log(string.Format("Imported frame data from '{0}', {1} frames imported", path, rectList.Count));
   }
   private Rect ParseFrame(XmlNode frameXml)
   {
      // Only the texture width is read, and both axes are divided by it, so coordinates are
      // normalized as for a square atlas.
      if (m_textureSize <= 0)
      {
         if (m_material != null && m_material.mainTexture != null)
         {
            m_textureSize = m_material.mainTexture.width;
         }
      }

      float x = XMLHelper.GetAttributeFloat(frameXml, "x", 0.0f);
      float y = XMLHelper.GetAttributeFloat(frameXml, "y", 0.0f);
      float width = XMLHelper.GetAttributeFloat(frameXml, "width", 0.0f);
      float height = XMLHelper.GetAttributeFloat(frameXml, "height", 0.0f);

      // Min and max allow a negative width or height, and y is flipped because atlas y runs down
      // from the top while V runs up: at 2048 with x 0, y 0, width 256, height 512 this gives U 0
      // to 0.125 and V 0.75 to 1.
      return new Rect()
      {
         xMin = Mathf.Min(x, x + width) / m_textureSize,
         xMax = Mathf.Max(x, x + width) / m_textureSize,
         yMax = 1 - Mathf.Min(y, y + height) / m_textureSize,
         yMin = 1 - Mathf.Max(y, y + height) / m_textureSize
      };
   }
   private Rect ParseFramePadding(XmlNode frameXml)
   {
      if (m_textureSize <= 0)
      {
         if (m_material != null && m_material.mainTexture != null)
         {
            m_textureSize = m_material.mainTexture.width;
         }
      }

      float x = XMLHelper.GetAttributeFloat(frameXml, "frameX", 0.0f);
      float y = XMLHelper.GetAttributeFloat(frameXml, "frameY", 0.0f);
      float width = XMLHelper.GetAttributeFloat(frameXml, "frameWidth", 0.0f);
      float height = XMLHelper.GetAttributeFloat(frameXml, "frameHeight", 0.0f);

      // Not flipped in y; BuildVertexCustomPivot turns these back into world offsets.
      return new Rect(x / m_textureSize, y / m_textureSize, width / m_textureSize, height / m_textureSize);
   }

   //Rendering
   private void CreateRenderer()
   {
      // The quad sits on a child at the local origin, so moving this object moves the sprite.
      GameObject rendererObj = new GameObject("Renderer");

      //Build quad -
      int[] tris = new int[6] { 0, 2, 1, 2, 3, 1 };

      m_colors = new Color32[4]
      {
         new Color32(255,255,255,255),
         new Color32(255,255,255,255),
         new Color32(255,255,255,255),
         new Color32(255,255,255,255)
      };

      m_mesh = new Mesh();
      MeshFilter filter = rendererObj.AddComponent<MeshFilter>();
      filter.sharedMesh = m_mesh;

      // Vertices and UVs are still all zero here; the first ShowFrame fills them.
      m_mesh.vertices = m_verts;
      m_mesh.uv = m_uvs;
      m_mesh.triangles = tris;
      m_mesh.colors32 = m_colors;
      m_mesh.RecalculateBounds();

      m_renderer = rendererObj.AddComponent<MeshRenderer>();
      m_renderer.sharedMaterial = m_material;
      m_renderer.receiveShadows = false;
      m_renderer.castShadows = false;

      rendererObj.transform.parent = transform;
      rendererObj.transform.localPosition = Vector3.zero;
   }
   private void UpdateVertexArray(int index)
   {
      if (m_textureSize <= 0)
      {
         if (m_material != null && m_material.mainTexture != null)
         {
            m_textureSize = m_material.mainTexture.width;
         }
      }

      Rect frame = m_frames[index];
      Rect padding = m_framePadding[index];

      Vector2 worldSize;
      // Normalized size back to pixels, then to world units: 0.125 * 2048 / 256 gives 1.
      worldSize.x = Mathf.Abs(frame.width * m_textureSize / m_pixelsPerUnit);
      worldSize.y = Mathf.Abs(frame.height * m_textureSize / m_pixelsPerUnit);

      //Quad anchor, expressed in world units from the origin
      Vector2 originOffset = Vector2.zero;
      // For the fixed origins the quad is centered and then shifted by the negated offset, so the
      // named edge or corner lands on the transform's position: Bottom with a 1 by 2 frame spans x
      // -0.5 to 0.5 and y 0 to 2.
      switch (m_pivot)
      {
         case Origin.TopLeft:
            originOffset.x = -worldSize.x / 2;
            originOffset.y = worldSize.y / 2;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.Top:
            originOffset.x = 0;
            originOffset.y = worldSize.y / 2;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.TopRight:
            originOffset.x = worldSize.x / 2;
            originOffset.y = worldSize.y / 2;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.Left:
            originOffset.x = -worldSize.x / 2;
            originOffset.y = 0;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.Center:
            originOffset.x = 0;
            originOffset.y = 0;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.Right:
            originOffset.x = worldSize.x / 2;
            originOffset.y = 0;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.BottomLeft:
            originOffset.x = -worldSize.x / 2;
            originOffset.y = -worldSize.y / 2;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.Bottom:
            originOffset.x = 0;
            originOffset.y = -worldSize.y / 2;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.BottomRight:
            originOffset.x = worldSize.x / 2;
            originOffset.y = -worldSize.y / 2;
            BuildVertexFixedPivot(worldSize, originOffset);
            break;
         case Origin.PerSequence:
            // PerSequence needs each shown frame to belong to a sequence in m_frameToSequence, or
            // the dictionary lookup throws.
            BuildVertexCustomPivot(padding, worldSize, m_frameToSequence[index].pivotPoint);
            break;
      }

      // Bounds are recalculated because the quad's size can change with each frame.
      m_mesh.vertices = m_verts;
      m_mesh.RecalculateBounds();
   }
   private void BuildVertexFixedPivot(Vector2 worldSize, Vector2 originOffset)
   {
      m_verts[0] = new Vector3(
         (0 * worldSize.x) - (worldSize.x / 2) - (originOffset.x),
         (0 * worldSize.y) - (worldSize.y / 2) - (originOffset.y),
         0);
      m_verts[1] = new Vector3(
         (1 * worldSize.x) - (worldSize.x / 2) - (originOffset.x),
         (0 * worldSize.y) - (worldSize.y / 2) - (originOffset.y),
         0);
      m_verts[2] = new Vector3(
         (0 * worldSize.x) - (worldSize.x / 2) - (originOffset.x),
         (1 * worldSize.y) - (worldSize.y / 2) - (originOffset.y),
         0);
      m_verts[3] = new Vector3(
         (1 * worldSize.x) - (worldSize.x / 2) - (originOffset.x),
         (1 * worldSize.y) - (worldSize.y / 2) - (originOffset.y),
         0);
   }
   /// <summary>
   /// Places the quad's top-left corner at the trim offset plus the pivot, with both x parts
   /// negated, then extends right and down by the frame size: with padding (-16, -8) px, pivot (64,
   /// 128) px and 256 pixels per unit, the top-left lands at (-0.1875, 0.46875).
   /// </summary>
   private void BuildVertexCustomPivot(Rect frame, Vector2 worldSize, Vector2 pivot)
   {
      Vector3 frameWorldPos = new Vector3();
      frameWorldPos.x = frame.x * m_textureSize / m_pixelsPerUnit * -1;
      frameWorldPos.y = frame.y * m_textureSize / m_pixelsPerUnit;
      frameWorldPos.z = 0;

      Vector3 pivotOffset = (Vector3)(pivot * m_textureSize / m_pixelsPerUnit);
      pivotOffset.x *= -1;

      m_verts[2] = new Vector3(0, 0, 0) + frameWorldPos + pivotOffset;
      m_verts[3] = new Vector3(worldSize.x, 0, 0) + frameWorldPos + pivotOffset;
      m_verts[0] = new Vector3(0, -worldSize.y, 0) + frameWorldPos + pivotOffset;
      m_verts[1] = new Vector3(worldSize.x, -worldSize.y, 0) + frameWorldPos + pivotOffset;
   }
}
