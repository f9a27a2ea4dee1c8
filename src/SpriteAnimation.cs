/*
 * Base component for frame-based sprite animation: subclasses supply the sequence list and draw a
 * given frame index, while this class handles timing, playback modes and a queue of sequences.
 * Awake indexes sequences by id, Start can auto-play one, and Update advances through the sequence
 * at the head of m_sequenceQueue at m_fps, calling ShowFrame for each new index. The Play methods
 * replace the queue and show their first frame at once, while PlayQueued appends. Callbacks report
 * the end of a clamped queue and a per-sequence trigger frame that subclasses fire from ShowFrame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class SpriteAnimation : MonoBehaviour
{
   [System.Serializable]
   public class Sequence
   {
      public enum Mode
      {
         CLAMPED, LOOPING, PING_PONG
      }
      public string id;
      public int start;
      public int end;
      public Mode mode;
      /// <summary>
      /// Offset from start at which the trigger callback fires; -1 turns it off.
      /// </summary>
      public int trigger = -1;
   }

   private enum State { IDLE, PLAYING }
   public delegate void SequenceOverCallback(SpriteAnimation animation, string id);
   public delegate void TriggerCallback(SpriteAnimation animation, string id);

   public MeshRenderer m_renderer;
   public float m_fps = 8.0f;
   public string m_autoPlay;
   public bool m_randomizeAutoPlay;
   public bool m_ignoreTimeScale;

   /// <summary>
   /// Fixed in Awake from m_fps, so changing m_fps later leaves playback speed unchanged but does
   /// change GetSequenceDuration.
   /// </summary>
   protected float m_frameDuration;
   protected Mesh m_mesh;
   protected Vector2[] m_uvs;
   protected Color32[] m_colors;

   protected SequenceOverCallback m_callback;
   protected TriggerCallback m_triggerCallback;

   /// <summary>
   /// The head is the sequence now playing; Update and the subclasses' ShowFrame read it through
   /// Peek.
   /// </summary>
   protected Queue<Sequence> m_sequenceQueue;

   private State m_state;
   private float m_timer;
   private Dictionary<string, Sequence> m_sequenceByID;
   private int m_frameIndex;
   /// <summary>
   /// True while frames step backwards, set by PlayReversed or by a ping-pong turn.
   /// </summary>
   private bool m_reversed;
   private Sequence[] m_sequences;

   public abstract void ToXML(string path);
   public abstract void FromXML(string path);

   protected abstract void ShowFrame(int index);

   protected abstract Sequence[] GetSequences();

   public virtual void Awake()
   {
      m_uvs = new Vector2[4];
      m_colors = new Color32[4];
      m_sequenceQueue = new Queue<Sequence>();

      m_sequenceByID = new Dictionary<string, Sequence>();
      // A non-positive fps falls back to one frame per second: 8 fps gives 0.125 s, 0 gives 1 s.
      m_frameDuration = m_fps <= 0 ? 1.0f : 1.0f / m_fps;

      // GetSequences must return a non-null array here; null entries and entries with empty ids
      // are skipped, and for a duplicate id the first definition wins.
      m_sequences = GetSequences();
      for (int i = 0; i < m_sequences.Length; ++i)
      {
         if (m_sequences[i] != null && !string.IsNullOrEmpty(m_sequences[i].id))
         {
            if (m_sequenceByID.ContainsKey(m_sequences[i].id))
            {
               Debug.LogWarning(string.Format("'{0}' contains multiple definitions for sprite animation sequence '{1}'.", gameObject.name, m_sequences[i].id));
            }
            else
            {
               m_sequenceByID.Add(m_sequences[i].id, m_sequences[i]);
            }
         }
      }

      m_state = State.IDLE;
   }

   public virtual void Start()
   {
      // Skipped when playback was already started before Start; auto-play here always begins at
      // the sequence's start frame.
      if (!string.IsNullOrEmpty(m_autoPlay) && m_sequenceByID.ContainsKey(m_autoPlay) && m_state != State.PLAYING)
      {
         Play(m_autoPlay, false, true);
      }
   }

   public virtual void OnEnable()
   {
   }

   public virtual void OnDisable()
   {
   }

   public virtual void Update()
   {
      // A time scale of zero or less freezes playback even when m_ignoreTimeScale is set.
      if (Time.timeScale <= 0)
      {
         return;
      }

      float deltaTime = m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
      switch (m_state)
      {
         case State.IDLE:
            break;
         case State.PLAYING:
            m_timer += deltaTime;
            // At most one frame advances per Update and the leftover time carries over: a 0.3 s
            // step at 0.125 s per frame advances one frame and keeps 0.175 s, which advances again
            // on the next Update.
            if (m_timer >= m_frameDuration)
            {
               m_timer -= m_frameDuration;

               m_frameIndex = m_frameIndex + (m_reversed ? -1 : 1);
               if ((!m_reversed && m_frameIndex <= m_sequenceQueue.Peek().end) || (m_reversed && m_frameIndex >= m_sequenceQueue.Peek().start))
               {
                  ShowFrame(m_frameIndex);
               }
               else
               {
                  // Looping and ping-pong heads never leave the queue here, so sequences queued
                  // behind them wait until a Play call or Stop replaces the queue.
                  if (m_sequenceQueue.Peek().mode == Sequence.Mode.LOOPING)
                  {
                     // Looping restarts from the start, or from the end when playing reversed.
                     m_frameIndex = m_reversed ? m_sequenceQueue.Peek().end : m_sequenceQueue.Peek().start;
                     ShowFrame(m_frameIndex);
                  }
                  else if (m_sequenceQueue.Peek().mode == Sequence.Mode.PING_PONG)
                  {
                     m_reversed = !m_reversed;
                     // Turns without repeating the end frame: start 0, end 3 plays 0,1,2,3,2,1,0,1
                     // and so on.
                     m_frameIndex = m_reversed ? m_sequenceQueue.Peek().end - 1 : m_sequenceQueue.Peek().start + 1;
                     ShowFrame(m_frameIndex);
                  }
                  else
                  {
                     // A clamped sequence is finished and leaves the queue; the callback runs only
                     // once the whole queue is done, after the state is already idle, so it can
                     // start new playback.
                     Sequence seq = m_sequenceQueue.Dequeue();
                     if (m_sequenceQueue.Count == 0)
                     {
                        SetState(State.IDLE);
                        if (m_callback != null)
                        {
                           m_callback(this, seq.id);
                        }
                     }
                     else
                     {
                        // The next queued sequence always plays forwards from its start, whatever
                        // direction the previous one had.
                        m_reversed = false;
                        m_frameIndex = m_sequenceQueue.Peek().start;
                        ShowFrame(m_frameIndex);
                     }
                  }
               }
            }
            break;
      }
   }

   /// <summary>
   /// Prefers the auto-play sequence, using a random start frame when m_randomizeAutoPlay is set;
   /// otherwise it plays the first array entry even if that entry has no id.
   /// </summary>
   public void Play()
   {
      m_reversed = false;
      if (!string.IsNullOrEmpty(m_autoPlay) && m_sequenceByID.ContainsKey(m_autoPlay))
      {
         Play(m_autoPlay, m_randomizeAutoPlay);
      }
      else if (m_sequences.Length > 0 && m_sequences[0] != null)
      {
         m_sequenceQueue.Clear();
         m_sequenceQueue.Enqueue(m_sequences[0]);
         m_frameIndex = m_sequences[0].start;
         ShowFrame(m_frameIndex);

         SetState(State.PLAYING);
      }
   }

   public void Play(string id, bool randomFrame = false, bool warn = true)
   {
      m_reversed = false;
      if (!m_sequenceByID.ContainsKey(id))
      {
         if (warn) { Debug.LogWarning(string.Format("Trying to play undefined sprite animation sequence '{0}'", id)); }
         return;
      }

      m_sequenceQueue.Clear();
      m_sequenceQueue.Enqueue(m_sequenceByID[id]);
      if (randomFrame)
      {
         // Unity's integer Random.Range excludes its maximum, so the frame falls in start to end -
         // 1; when start equals end it returns start.
         m_frameIndex = Random.Range(m_sequenceByID[id].start, m_sequenceByID[id].end);
      }
      else
      {
         m_frameIndex = m_sequenceByID[id].start;
      }
      // The first frame is shown at once instead of after one frame duration, and SetState then
      // restarts the timer.
      ShowFrame(m_frameIndex);

      SetState(State.PLAYING);
   }

   public void PlayReversed(string id)
   {
      if (!m_sequenceByID.ContainsKey(id))
      {
         Debug.LogWarning(string.Format("Trying to play undefined sprite animation sequence '{0}'", id));
         return;
      }

      m_reversed = true;
      m_sequenceQueue.Clear();
      m_sequenceQueue.Enqueue(m_sequenceByID[id]);
      // Reversed playback begins at the end frame and, when clamped, finishes after stepping below
      // start.
      m_frameIndex = m_sequenceByID[id].end;
      ShowFrame(m_frameIndex);

      SetState(State.PLAYING);
   }

   public void PlayQueued(string id)
   {
      if (!m_sequenceByID.ContainsKey(id))
      {
         Debug.LogWarning(string.Format("Trying to play undefined sprite animation sequence '{0}'", id));
         return;
      }

      // With an empty queue it starts right away; otherwise it waits until the sequences ahead of
      // it finish, which keep their direction.
      if (m_sequenceQueue.Count == 0)
      {
         m_reversed = false;
         m_sequenceQueue.Enqueue(m_sequenceByID[id]);
         m_frameIndex = m_sequenceByID[id].start;
         ShowFrame(m_frameIndex);

         SetState(State.PLAYING);
      }
      else
      {
         m_sequenceQueue.Enqueue(m_sequenceByID[id]);
      }
   }

   public void Stop()
   {
      // Going idle clears the queue but leaves the last shown frame on the mesh.
      SetState(State.IDLE);
   }

   public bool HasSequence(string id)
   {
      return !string.IsNullOrEmpty(id) && m_sequenceByID != null && m_sequenceByID.ContainsKey(id);
   }
   public Sequence GetSequence(string id)
   {
      if (string.IsNullOrEmpty(id) || m_sequenceByID == null || !m_sequenceByID.ContainsKey(id))
      {
         return null;
      }
      return m_sequenceByID[id];
   }
   public float GetDefaultSequenceDuration()
   {
      return GetSequenceDuration(m_autoPlay);
   }
   public float GetSequenceDuration(string id)
   {
      if (string.IsNullOrEmpty(id) || m_sequenceByID == null || !m_sequenceByID.ContainsKey(id) || m_fps <= 0)
      {
         return 0;
      }
      // Counts frame steps, not frames: start 0, end 7 at 8 fps gives 0.875 s.
      return (m_sequenceByID[id].end - m_sequenceByID[id].start) / m_fps;
   }

   public SequenceOverCallback sequenceOverCallback
   {
      set { m_callback = value; }
   }
   public TriggerCallback triggerCallback
   {
      set { m_triggerCallback = value; }
   }

   public string currentSequenceID
   {
      // Gives an empty string when nothing is queued.
      get { return m_sequenceQueue.Count == 0 ? string.Empty : m_sequenceQueue.Peek().id; }
   }
   public bool playing
   {
      get { return m_state == State.PLAYING; }
   }
   public bool ignoreTimeScale
   {
      get { return m_ignoreTimeScale; }
      set { m_ignoreTimeScale = value; }
   }

   private void SetColor(Color32 c)
   {
      if (m_mesh == null)
      {
         return;
      }

      for (int i = 0; i < m_colors.Length; ++i)
      {
         m_colors[i] = c;
      }
      m_mesh.colors32 = m_colors;
   }
   private void SetAlpha(float alpha)
   {
      if (m_mesh == null)
      {
         return;
      }

      // Alpha is clamped to 0 to 1 and scaled to a byte, so 0.5 gives 128 after rounding; RGB
      // stays white.
      Color32 c = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(255 * Mathf.Clamp01(alpha)));
      for (int i = 0; i < m_colors.Length; ++i)
      {
         m_colors[i] = c;
      }
      m_mesh.colors32 = m_colors;
   }
   /// <summary>
   /// Each state change resets the frame timer, so the next frame comes a full duration later.
   /// </summary>
   private void SetState(State state)
   {
      m_state = state;
      m_timer = 0;

      switch (m_state)
      {
         case State.IDLE:
            m_sequenceQueue.Clear();
            break;
         case State.PLAYING:
            break;
      }
   }
}
