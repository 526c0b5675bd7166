/*
 * A debug menu that wraps a tree of DebugGUINode objects and draws one node at a time as a GUI
 * window. It keeps an open flag and a current node. Open falls back to the root when no node has
 * been chosen, and SetCurrent lets nodes move between each other. OnGUI draws nothing unless
 * BuildInfo enables the debug menu, the menu is open and a current node exists.
 */
using UnityEngine;

public class DebugMenu : System.IDisposable
{
	public static readonly int DEBGU_MENU_WINDOW_ID = 10000;
	
	private DebugGUINode _customRootNode;
	private DebugGUINode _customCurrentNode;
	
	private bool _blnOpen = false;
	
	/// <summary>
	/// The height is taken from Screen.height when the menu is constructed. For example, a
	/// 1080-pixel screen gives a 1030-pixel window.
	/// </summary>
	private Rect _rctWindow = new Rect(115, 5,400, Screen.height - 50);
	
	private bool _blnLabelReadOnly = true;
	
	private Texture2D m_texture;
	
	public DebugMenu(string rootName)
	{
		_customRootNode = new DebugGUINode(this, rootName);
		
        // Builds a 16x16 texture of uniform dark grey to use as the window background. Apply
        // pushes the SetPixel changes to the GPU texture.
        m_texture = new Texture2D(16, 16);
        for (int y = 0; y < m_texture.height; y++)
        {
            for (int x = 0; x < m_texture.width; x++)
            {
                m_texture.SetPixel(x, y, new Color(0.33f, 0.33f, 0.33f));
            }
        }
        m_texture.Apply();
	}
	
	public void Dispose()
	{
		_blnOpen = false;
		_customCurrentNode = null;
		
		// The root node is disposed through CommonLib.SafeDispose, and the current node is only
		// dropped, because it points into the same tree.
		CommonLib.SafeDispose(ref _customRootNode);
	}
	
	public DebugGUINode GetRootNode()
	{
		return _customRootNode;
	}
	
	public void Open()
	{
		_blnOpen = true;
		
		// An existing current node is kept, so reopening the menu resumes at the node shown last
		// instead of at the root.
		if(_customCurrentNode == null)
		{
			_customCurrentNode = _customRootNode;
		}
	}
	
	public void Close()
	{
		_blnOpen = false;
	}
	
	public bool IsOpened()
	{
		return _blnOpen;
	}
	
	public void OnGUI()
	{
		if(BuildInfo.IsEnableDebugMenu == false)
		{
			return;
		}
		
		if(IsOpened() && _customCurrentNode != null)
		{
            GUIStyle style = new GUIStyle();
            style.normal.background = m_texture;
            // The window rect returned by GUI.Window is stored back into the field, so changes to
            // the window's position carry over to the next frame.
            _rctWindow = GUI.Window(DEBGU_MENU_WINDOW_ID, _rctWindow, _customCurrentNode.OnWindow,
                _customCurrentNode.GetName(), style);
		}
	}
	
	public void SetCurrent(DebugGUINode node)
	{
		_customCurrentNode = node;
	}
	
	public DebugGUINode GetCurrent()
	{
		return _customCurrentNode;
	}
	
	public Rect GetWindowRect()
	{
		return _rctWindow;
	}
	
	public void SetWindowRect(ref Rect rect)
	{
		_rctWindow = rect;
	}
	
	public void SwitchLabelReadOnly()
	{
		_blnLabelReadOnly = !_blnLabelReadOnly;
	}
	
	public bool IsLabelReadOnly()
	{
		return _blnLabelReadOnly;
	}
}
