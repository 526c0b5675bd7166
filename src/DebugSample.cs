/*
 * Demonstrates the debug menu API as a plain disposable object. Construction registers a top-level
 * node and a child node under it, each with a GUI builder callback, plus a back-key callback on
 * the child. Dispose releases both nodes. The builder adds one of each widget kind, bound by ref
 * to private fields so edits persist between redraws.
 */
using System;
using UnityEngine;

public class DebugSample : System.IDisposable
{
	public DebugSample() 
	{ 
		InitDebug();
	}
	
	public void InitDebug()
	{
		// デバッグメニュー作成
		_debugNode = DebugGUINode.CreateChild( "DebugSample" );
		// The receiver is called with the node to build its items, so it is attached right after
		// the node is created.
		DebugGUINode.SetReceiver( _debugNode, OnDebugGUI_Test );

		// 二段目デバッグメニュー作成
		_debugNode2 = DebugGUINode.CreateChild( _debugNode, "DebugSample2" );
		// Nesting under _debugNode makes this page reachable from the first one.
		DebugGUINode.SetReceiver( _debugNode2, OnDebugGUI_Test2 );
		// 戻るボタンのコールバックを追加できます(optional)
		DebugGUINode.SetBackKeyCallBack( _debugNode2, OnDebugGUI_Test2Back );
	}

	public void Dispose()
	{
		// Releases both nodes created in InitDebug.
		CommonLib.SafeDispose( ref _debugNode ); 
		CommonLib.SafeDispose( ref _debugNode2 ); 
	}

	private void OnDebugGUI_Test( DebugGUINode node )
	{
		// ラベルを生成
		node.CreateLabel( "ラベルを表示" );

		// 読み取り専用ラベルを生成
		node.CreateReadOnlyValue( "読み取り専用ラベル", "こっちは中身" );	
	
		// コマンド実行可能てきな挙動を追加するときはこんな風にも実装可能。
		node.CreateCommandLabel( "コマンドラベル", 0, OnCommand_Test );
		// The bool result drives the action inline, as an alternative to the callback form above.
		if( node.CreateCommandLabel( "コマンドラベル2", 0 ) )
		{
			DebugLog.Default( "こんな風にも書ける" );
		}

		// 子ノードを生やせます。
		node.CreateNodeProxy( "子ノードをつくれます", 0, OnProxy_Test, OnDebugGUI_Proxy );
		

		// tweaker オブジェクト
		if( node.CreateTweaker( "調整器（float）", ref _fltDebug, 0f, 10f, 1f ) ){}

		// 編集可能ラベル
		if( node.CreateEdit( "Edit（int）", ref _intDebug ) ){ }
		// Edited values live in the fields below, so they survive each rebuild of the page.
		if( node.CreateEdit( "Edit（string）", ref _strDebug ) ){ }
			
		// OnOff 切り替え
		if ( node.CreateTweaker( "OnOff切り替え", ref _blnDebug ) ){ }
			
		// 列挙型の調整項目
		if ( node.CreateEnumTweaker( "列挙型の調整", ref _enumDebug ) ){ }

		// 色の調整担当
		if ( node.CreateTweaker( "色の調整", ref _clrDebug ) ){}
	}

	private void OnDebugGUI_Test2( DebugGUINode node )
	{
		node.CreateLabel( "「DebugSample」ノードを見てください。" );
	}

	private void OnDebugGUI_Test2Back( DebugGUINode node )
	{
		DebugLog.Default( "「" + node.GetName() + "」のBackキーが押されました" );
	}

	private void OnCommand_Test( DebugGUINode node, string label, int commandId )
	{
		DebugLog.Default( "「" + label + "」が押されました。" );
	}

	private void OnProxy_Test( DebugGUINode node, string label, int commandId )
	{
		DebugLog.Default( "「" + label + "」が押されました。" );
	}

	private void OnDebugGUI_Proxy( DebugGUINode node )
	{
		node.CreateLabel( "ここでさらに子ノードを作ってもおｋ。" );
	}
	
	enum DebugTest
	{
		Test1,
		Test2,
		Test3,
		Test4,
		Test5,
	}

	// ------------------ Private
	private DebugGUINode _debugNode = null;
	private DebugGUINode _debugNode2 = null;

	/// <summary>
	/// Backing fields for the widgets; their initial values are what the page shows first.
	/// </summary>
	private float _fltDebug = 0;
	private int _intDebug = 0;
	private string _strDebug = string.Empty;
	private bool _blnDebug = false;
	private DebugSample.DebugTest _enumDebug = DebugSample.DebugTest.Test1;
	private Color _clrDebug = Color.black;
}
