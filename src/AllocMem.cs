/*
 * Draws an on-screen debug readout of frame rate and managed-heap statistics, in edit mode as well
 * as play mode. Each Update, profileStats samples GC.CollectionCount(0) and GC.GetTotalMemory into
 * fields. createStats then rebuilds the shared StringBuilder from those fields and counts its
 * lines. OnGUI draws that text over a box or button whose size comes from the line count, and
 * clicking the button cycles the font scale from 1 to 4.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

[ExecuteInEditMode()]
public class AllocMem : Singleton<AllocMem>
{
    public const int
        SIZE_KB = 1024,
        SIZE_MB = 1024 * 1024
    ;
    /// <summary>
    /// Display scale from 1 to 4; it multiplies the font size and the width and height of the
    /// background.
    /// </summary>
    private int size = 1;
    private GUIStyle style;
    private GUIStyleState styleState;
    /// <summary>
    /// Newline count of the last built text, written by createStats and read by drawStats to size
    /// the background.
    /// </summary>
    private int textLineCount;
    
    StringBuilder text = new StringBuilder();
    public bool m_IsShow = true;
    public bool m_IsShowEditor = false;
    public bool m_IsShowSubMemory = true;
    public bool m_IsShowGC = true;

    public float m_FontSizeBase = 15f;

    long m_UsedMemSize = 0;
    long m_MaxUsedMemSize = 0;
    long m_CollectMemSize = 0;
    float m_LastCollectTime = 0;
    float m_LastCollectNum = 0;
    float m_CollectDeltaTime = 0;
    float m_LastCollectDeltaTime = 0;
    long m_AllocRate = 0;
    long m_LastAllocMemSize = 0;
    float m_LastAllocSet = -9999;
    bool m_GCFlag = false;

    int m_FpsAveCount = 0;
    float m_FpsTimePool = 0f;

    List<int> m_FpsAve = new List<int>();

    void Start()
    {
        // Only GUI calls, not GUILayout calls, are made, so the layout pass can be turned off.
        useGUILayout = false;
        style = new GUIStyle();
        style.fontSize = (int)(m_FontSizeBase * size);
        styleState = new GUIStyleState();
        styleState.textColor = new Color(1.0f, 1.0f, 1.0f);
        style.normal = styleState;
    }
    // Update is called once per frame
    void Update()
    {
        profileStats();
        createStats();
    }

    void OnGUI()
    {
        // Because of ExecuteInEditMode this also runs outside play mode, where m_IsShowEditor must
        // be set as well.
        if (m_IsShow && DebugManager.GetDebugOptionShow())
        {
            if(Application.isPlaying == true)
            { 
                drawStats();
            }else
            {
                if (m_IsShowEditor)
                    drawStats();
            }
        }
    }

    void profileStats()
    {
        int collectNum = System.GC.CollectionCount(0);
        if (m_LastCollectNum != collectNum)
        {
            m_LastCollectNum = collectNum;
            m_CollectDeltaTime = Time.realtimeSinceStartup - m_LastCollectTime;
            m_LastCollectTime = Time.realtimeSinceStartup;
            m_LastCollectDeltaTime = Time.deltaTime;
            // m_UsedMemSize still holds the previous frame's sample here, because it is refreshed
            // further down, so this records the heap size from just before the collection was
            // noticed.
            m_CollectMemSize = m_UsedMemSize;
            m_GCFlag = true;
        }
        // Keeps the "GC!" line visible for one second after each collection.
        if (Time.realtimeSinceStartup - m_LastCollectTime > 1.0f)
        {
            m_GCFlag = false;
        }


        m_FpsTimePool += Time.deltaTime;
        m_FpsAveCount++;
        if (m_FpsTimePool > 1.0f)
        {
            // Frame count for a window that ends once accumulated deltaTime passes 1 s, newest
            // first. When the list reaches 11 entries it is cut back to the first 5, so it never
            // holds more than 10; createStats prints at most five of them.
            m_FpsAve.Insert(0, m_FpsAveCount);
            m_FpsAveCount = 0;
            m_FpsTimePool = 0f;
            if (m_FpsAve.Count > 10)
                m_FpsAve.RemoveRange(5, m_FpsAve.Count - 5);
        }

        m_UsedMemSize = System.GC.GetTotalMemory(false);
        if (m_UsedMemSize > m_MaxUsedMemSize)
        {
            m_MaxUsedMemSize = m_UsedMemSize;
        }
        // Samples every 0.3 s. The initial -9999 makes the first frame sample at once, and because
        // the last sample starts at 0, that first rate is the whole heap. A drop, such as after a
        // collection, keeps the previous rate.
        if (Time.realtimeSinceStartup - m_LastAllocSet > 0.3f)
        {
            long allocationsIncrease = m_UsedMemSize - m_LastAllocMemSize;
            m_LastAllocMemSize = m_UsedMemSize;
            m_LastAllocSet = Time.realtimeSinceStartup;
            if (allocationsIncrease >= 0)
                m_AllocRate = allocationsIncrease;
        }

    }

    void drawStats()
    {
        int lineCount = textLineCount;

        if (DebugManager.GetDebugMenuStatic().IsOpened() == true)
        {
            // Height example: 8 lines at base 15 and size 1 gives 15*1.2*8+5 = 149 px; at size 2
            // it is 293 px and the width is 620. While the debug menu is open, a plain Box
            // replaces the button so that clicks do not change the size.
            GUI.Box(new Rect(5, 74, 310 * size, (int)(m_FontSizeBase * 1.2f * lineCount * size + (5))), string.Empty);
        }else
        {
            if (GUI.Button(new Rect(5, 74, 310 * size, (int)(m_FontSizeBase * 1.2f * lineCount * size + (5))), string.Empty))
            {
                size++;
                if (size > 4)
                    size = 1;

                style.fontSize = (int)(m_FontSizeBase * size);

            }
        }

        GUI.Label(new Rect(10, 79, Screen.width, Screen.height), text.ToString(), style);
    }
    void createStats()
    {
        text.Length = 0;
        text.Append((1.0f / Time.deltaTime).ToString("0.000")).Append(" FPS").AppendLine();

        text.Append("FPS History ");
        for (int i = 0; i < m_FpsAve.Count; i++)
        {
            text.Append(m_FpsAve[i]);
            if (i >= 4)
                break;
            text.Append(" , ");
        }
        text.AppendLine();


        text.Append("Used Mem                      ").Append((m_UsedMemSize / (float)SIZE_MB).ToString("0.00")).Append(" MB").AppendLine();
        text.Append("Max Used Mem              ").Append((m_MaxUsedMemSize / (float)SIZE_MB).ToString("0.00")).Append(" MB").AppendLine();
        text.Append("Allocation rate               ").Append((m_AllocRate / (float)SIZE_MB).ToString("0.00")).Append(" MB").AppendLine();

        text.Append("Collection frequency      ").Append(m_CollectDeltaTime.ToString("0.00")).Append(" s").AppendLine();
        text.Append("Last collect delta            ").Append(m_LastCollectDeltaTime.ToString("0.000")).Append(" s (")
                .Append((1.0f / m_LastCollectDeltaTime).ToString("0.0")).Append(" fps)").AppendLine();

        if (m_GCFlag)
        {
            text.Append("GC!").AppendLine();

        }
        else
        {
            // The blank line keeps the count at 8 lines whether or not "GC!" is shown, so the box
            // height stays steady.
            text.Append(string.Empty).AppendLine();

        }

        // Only '\n' is counted, so "\r\n" endings from AppendLine still count once per line.
        textLineCount = text.ToString().ToList().Where(c => c.Equals('\n')).Count();

    }
}
