/*
 * Plays sprite animations from a uniform grid atlas: the base SpriteAnimation handles timing and
 * sequence order, and this class turns each frame index into UV coordinates on its MeshRenderer's
 * quad mesh. Awake works out the size of one frame cell from the sheet's rows and columns, assigns
 * the sheet material, and takes the mesh that ShowFrame later rewrites. ToXML and FromXML save and
 * load the sequence list (id, start, end, mode) as XML.
 */
using UnityEngine;
using System.Xml;

public class GridSpriteAnimation : SpriteAnimation
{
   [System.Serializable]
   public class Sheet
   {
      public Material material;
      public int startRow;
      public int startColumn;
      public int rows = 8;
      public int columns = 8;
      public float uvOffsetX;
      public float uvOffsetY;
   }

   /// <summary>
   /// Frame footprint in grid cells; it scales the UV size of a frame and shortens the row length
   /// used to wrap frame indices.
   /// </summary>
   public int m_width = 1;
   public int m_height = 1;
   public Sheet m_sheet;
   /// <summary>
   /// Frame numbers in these sequences count cells from the sheet's start cell, as ShowFrame shows.
   /// </summary>
   public SpriteAnimation.Sequence[] m_animSequences;

   //Derived
   private float m_frameSizeX;
   private float m_frameSizeY;

   public override void Awake()
   {
      base.Awake();

      // Frame size as a fraction of the texture: m_width 1 on an 8-column sheet gives 0.125 in U.
      m_frameSizeX = m_width * (1.0f / m_sheet.columns);
      m_frameSizeY = m_height * (1.0f / m_sheet.rows);
      
      if (m_renderer == null)
      {
         m_renderer = (MeshRenderer)gameObject.GetComponent<MeshRenderer>();
      }
      if (m_renderer != null)
      {
         m_renderer.sharedMaterial = m_sheet.material;
         // MeshFilter.mesh returns this renderer's own mesh instance, so the UV writes in
         // ShowFrame do not change the shared mesh asset.
         m_mesh = m_renderer.GetComponent<MeshFilter>().mesh;
      }
   }

   protected override SpriteAnimation.Sequence[] GetSequences() { return m_animSequences; }
   public override void ToXML(string path)
   {
      if (string.IsNullOrEmpty(path))
      {
         return;
      }

      XmlDocument doc = new XmlDocument();

      XmlNode rootNode = doc.CreateElement("SpriteAnimation");
      XmlNode seqsNode = doc.CreateElement("Sequences");
      rootNode.AppendChild(seqsNode);

      // Trigger values are not written, so a round trip through FromXML resets every trigger to
      // -1.
      foreach (SpriteAnimation.Sequence seq in m_animSequences)
      {
         XmlNode seqNode = doc.CreateElement("Sequence");

         XmlAttribute idAttrib = doc.CreateAttribute("id");
         idAttrib.Value = seq.id;
         seqNode.Attributes.Append(idAttrib);

         XmlAttribute startAttrib = doc.CreateAttribute("start");
         startAttrib.Value = seq.start.ToString();
         seqNode.Attributes.Append(startAttrib);

         XmlAttribute endAttrib = doc.CreateAttribute("end");
         endAttrib.Value = seq.end.ToString();
         seqNode.Attributes.Append(endAttrib);

         XmlAttribute modeAttrib = doc.CreateAttribute("mode");
         modeAttrib.Value = seq.mode.ToString();
         seqNode.Attributes.Append(modeAttrib);

         seqsNode.AppendChild(seqNode);
      }

      doc.AppendChild(rootNode);
      doc.Save(path);
      Debug.Log(string.Format("Exported sprite animation to '{0}'.", path));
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

      // Takes the first child of the document's first node as the Sequences list, the layout ToXML
      // writes; each of its children becomes one sequence in file order.
      XmlNode seqsNode = doc.FirstChild.FirstChild;
      m_animSequences = new SpriteAnimation.Sequence[seqsNode.ChildNodes.Count];
      int frame = 0;
      foreach (XmlNode seqNode in seqsNode.ChildNodes)
      {
         SpriteAnimation.Sequence newSeq = new SpriteAnimation.Sequence();
         newSeq.id = XMLHelper.GetAttributeString(seqNode, "id", string.Empty);
         newSeq.start = XMLHelper.GetAttributeInt(seqNode, "start", 0);
         newSeq.end = XMLHelper.GetAttributeInt(seqNode, "end", 0);
         string modeString = XMLHelper.GetAttributeString(seqNode, "mode", string.Empty);
         // Matching ignores case, so the upper-case enum names that ToXML writes are accepted; any
         // other or missing value, including "PING_PONG", ends up as PING_PONG.
         if (modeString.ToLower() == "clamped")
         {
            newSeq.mode = SpriteAnimation.Sequence.Mode.CLAMPED;
         }
         else if (modeString.ToLower() == "looping")
         {
            newSeq.mode = SpriteAnimation.Sequence.Mode.LOOPING;
         }
         else
         {
            newSeq.mode = SpriteAnimation.Sequence.Mode.PING_PONG;
         }
         m_animSequences[frame++] = newSeq;
      }

      Debug.Log(string.Format("Imported sprite animation from '{0}'.", path));
   }

   protected override void ShowFrame(int index)
   {
      if (m_mesh == null)
      {
         return;
      }

      // Fires when the frame's offset within the current sequence equals its trigger, so start 10
      // with trigger 2 fires on frame 12; the default -1 never matches.
      if (m_triggerCallback != null && m_sequenceQueue != null && m_sequenceQueue.Peek() != null && m_sequenceQueue.Peek().trigger == index - m_sequenceQueue.Peek().start)
      {
         m_triggerCallback(this, m_sequenceQueue.Peek().id);
      }

      // Shifts to the sheet's start cell and wraps by row: 8 columns, width 1, startRow 1,
      // startColumn 2, index 3 gives 13, so x = 5 and y = 1.
      index += (m_sheet.columns * m_sheet.startRow) + m_sheet.startColumn;
      int rowLength = m_sheet.columns / m_width;
      int x = index % rowLength;
      int y = index / rowLength;

      float firstU = m_sheet.uvOffsetX + x * m_frameSizeX;
      // V counts up from the bottom while rows count down from the top, so a row's bottom edge is
      // 1 - (y + 1) * frame height; the example above gives 1 - 0.25 = 0.75 with no offset.
      float firstV = -m_sheet.uvOffsetY + 1.0f - y * m_frameSizeY - m_frameSizeY;

      //Build from bottom left, going right then up -
      //Frames in atlas are arranged top left to bottom right
      m_uvs[0].x = firstU;
      m_uvs[0].y = firstV;

      m_uvs[1].x = firstU + m_frameSizeX;
      m_uvs[1].y = firstV;

      m_uvs[2].x = firstU;
      m_uvs[2].y = firstV + m_frameSizeY;

      m_uvs[3].x = firstU + m_frameSizeX;
      m_uvs[3].y = firstV + m_frameSizeY;

      //Assigning text coords
      m_mesh.uv = m_uvs;
   }
}
