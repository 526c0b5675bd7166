using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class Resource
 * @desc 共通
 */
public partial class ResourceObject : IEnumerable, IEquatable<ResourceObject> {

	// =========================================
	// メンバ変数

	// 他リソースへの参照数
	protected uint			_intRefCount = 0;
	// 自分が利用されている数
	protected uint			_intWeakRefCount = 0;
	// 最終アクセス時刻
	protected uint			_intLastUseTime = 0;

	// リソース名
	protected string		_strName = string.Empty;
	
	// 開いているかどうかのフラグ
	protected bool			_blnIsOpened = false;
	
	// ローディング中フラグ
	protected bool			_blnIsOpening = false;
	
	// 閉じるよ中フラグ
	protected bool			_blnIsClosing = false;

	// 開くのに失敗したフラグ
	protected bool			_blnFailed = false;
	
	// 削除中の時
	protected bool			_blnIsDeleting = false;

	protected GameObject _gobjCoroutine;
	protected MonoBehaviour _monoCoroutine;

	// 読み込み終わったときに呼ばれるAction
	protected Action<ResourceObject> m_actCallback = null;

	// 参照操作時に使ってるオブジェクト
	private System.Object _objSyncRef	 = new System.Object();			// 強参照
	private System.Object _objSyncRefWeak = new System.Object();		// 弱参照
	private DebugGUINode _debugNode = null;
	
	// YieldでStopしているリソースリスト（ロック中のもの）
	static private List<ResourceObject>					_lstYieldResource = new List<ResourceObject>();		

	public bool BlnEarlyDeleteFlg{ get; set; }

	/**
	 * @fn コンストラクタ
	 * @desc コンストラクタ
	 * @param [in] name リソース名
	 */
	public ResourceObject(string name) {
		_strName = name;
	}

	/**
	 * リソース名を返す
	 * */
	public string GetName() {
		return _strName;
	}

	// 等しいかどうかを見る
	public bool Equals(ResourceObject other) {

		// これでいいんじゃない？！
		if ( _strName == other._strName ) {
			return true;
		}

		return false;
	}

	/**
	 * @fn Open
	 * @desc リソースを開く
	 */
	public void Open() {

		// まだ開いていないかつ、開いている最中でもない
		if(!_blnIsOpened && !_blnIsOpening) {

			// 開いている最中のフラグを立てる
			_blnIsOpening = true;

			// 開く時の更新のために呼ぶ、子クラスでオーバーライドされている象
			OnOpen();

			// 開いているフラグを立てる
			_blnIsOpened = true;

			// 開いている最中のフラグを下げる
			_blnIsOpening = false;
		}
		
	}

	/**
	 * @fn Close
	 * @desc リソースを閉じる
	 * @return 成功の場合 true
	 */
	public bool Close() {

		// 開いてないなら
		if(!_blnIsOpened) {
			return false;
		}

		// 今閉じている最中なら
		if(_blnIsClosing) {
			return false;
		}

		// 閉じる中のフラグを立てる
		_blnIsClosing = false;

		// サポートしてあれば、コルーチン中のゆーどをアンロック
		if ( _monoCoroutine != null ) {
			this.UnlockYield();
			// Stopping the host's coroutines leaves _monoCoroutine null, which CheckEndCoroutine
			// reads as finished.
			_monoCoroutine.StopAllCoroutines ();
			_monoCoroutine = null;
		}


		// 閉じる（データを消してあげるって感じ）
		OnClose();

		// 開いていないし、閉じていないフラグを立てる
		_blnIsOpened = false;
		_blnIsClosing = false;
		_blnFailed = false;

		return true;
	}

	/**
	 * @fn リソースのメモリを解放する（2.0）
	 * @desc リソースのメモリを解放する
	 */
	public void Delete() {

		// 削除中なら何もしない
		if (_blnIsDeleting) {
			return;
		}

		// 消してしまっているフラグを立てて
		_blnIsDeleting = true;

		// 解放時の処理を呼ぶ
		OnDelete();

		// リソース名を消して
		_strName = string.Empty;

		// メンバを初期化して
		_Clear ();

		// 消してしまっているフラグを解除
		_blnIsDeleting = false;
	}


	/**
	 * 最後にアクセスした時付を記録しておく
	 * */
	public void Use() {
		// 今の時間（秒）をunsigned longに変換
		_intLastUseTime = (uint)Time.time;
		
		// mSecに変換
		_intLastUseTime *= 1000;
	}

	/**
	 * リソースを開く時に呼ばれる(override)
	 * */
	public virtual void OnOpen() {

	}

	/**
	 * リソースを閉じる時に呼ばれる(override)
	 * */
	public virtual void OnClose() {

	}

	/**
	 * リソースを消すときに呼ばれる(override)
	 * */
	public virtual void OnDelete() {

	}

	/**
	 * リソースを開いているかどうかを返す(override)
	 * @return 開いてたらTrue
	 */
	public virtual bool IsOpened() {
		return _blnIsOpened;
	}

	/**
	 * リソースの構築が完了しているかどうかを返す(override)
	 * */
	public virtual bool IsConstructed() {
		return IsOpened();
	}

	/**
	 * リソースを開くのに失敗しているかどうか
	 * */
	public bool IsFailed() {
		return _blnFailed;
	}


	/**
	 * @fn リソースへの参照を追加する
	 */
	public void AddRef() {

		// _Open runs inside the strong-reference lock, so OnOpen runs while it is held.
		lock (_objSyncRef) {

			// 強参照が増える
			_intRefCount++;

			// ついでに弱参照も増える
			AddRefWeak ();

			// リソースを開いてあげる
			_Open();
		}
	}

	/**
	 * @fn リソースの参照を外す
	 * @desc リソースの参照を外す
	 * @return 解放した場合 true
	 */
	public bool UnRef() {

		// Unbalanced calls wrap the uint count from 0 to its maximum instead of going negative.
		lock (_objSyncRef) {

			// 強参照を減らす
			_intRefCount--;

			// 使われていないとマーク
			Use();

			// 参照カウンタが０なら
			if (_intRefCount == 0) {
				// When the last strong reference goes, a failed or early-delete resource is closed
				// while weak holders may remain.
				this._OnNoRef();
			}
			

			// 弱参照のリファレンスも外す
			return UnRefWeak ();
		}
	}



	/**
	 * @fn リソースへの参照カウンタを返す
	 * @desc リソースへの参照カウンタを返す
	 */
	public uint GetRefCount() {
		return _intRefCount;
	}


	/**
	 * @fn リソースを使うことへの参照を追加する
	 */
	public void AddRefWeak() {
		lock (_objSyncRefWeak) {
			// 弱参照の数が0の時
			if (_intWeakRefCount == 0 && ResourceManager.Instance != null) {
				// 登録するため、リソースマネージャ登録する
				ResourceManager.Instance.Regist( this );
			}

			_intWeakRefCount++;
		}
	}

	/**
	 * @fn リソースを使うことの参照を外す
	 * @desc リソースを使うことの参照を外す
	 */
	public bool UnRefWeak() {
		lock (_objSyncRefWeak) {
			// 弱参照の数を減らす
			_intWeakRefCount--;

			// 弱参照の数が0 かつ 強参照の数が0の時
			if (_intWeakRefCount == 0 && _intRefCount == 0) {

				// 登録から外す
				if ( ResourceManager.Instance != null ) {
					ResourceManager.Instance.Unregist( this );
				}

				// リソースの解放処理をする（LoadXML.Resource の死）
				Delete ();

				return true; 
			}

			return false;
		}
	}

	/**
	 * @fn 使っている弱参照（使ってる数）の数を返す
	 * @desc 使っている弱参照（使ってる数）の数を返す
	 */
	public uint GetWeakRefCount() {
		return _intWeakRefCount;
	}


	/**
	 * 最終アクセス時刻を返す
	 * @return 最終アクセス時刻
	 * */
	public uint GetLastUseTime() {
		return _intLastUseTime;
	}
	

	/**
	* @fn AddAction
	* @desc Actionを継ぎ足して登録する
	*/
	public void AddAction(Action<ResourceObject> act) {
		m_actCallback += act;
	}

	/**
	* @fn CallAction
	* @desc Actionを呼ぶ
	*/
	public void CallAction () {
		if (m_actCallback != null) {
			m_actCallback (this);
			// Callbacks fire once; they are cleared after the call, so actions added later need
			// another CallAction.
			m_actCallback = null;
		}
	}

	protected void LockYield() {
		_lstYieldResource.Add(this);
	}

	protected void UnlockYield() {
		// Removes every entry equal by name, including other objects with the same name.
		_lstYieldResource.RemoveAll(obj=>obj.Equals(this));
	}

	/**
	 * Yield中かどうかを返す
	 * ResourceManagerのState監視に挟みこむ？ */
	protected bool IsLockedYield() {

		// Unity側の回す時間が増えそう
		if (_lstYieldResource.Count > 0) {
			// True if any resource is locked, not only this one.
			return true;
		}

		return false;
	}

	/**
	 * 現在時刻を返す
	 * @return 現在時刻
	 * */
	static public uint GetCurrentTimeMsec() {
		// 今の時間（秒）をunsigned longに変換
		uint ret = (uint)Time.time;
		
		// mSecに変換
		ret *= 1000;

		return ret;
	}

	/**
	 * @fn 失敗した
	 * @desc 失敗したときのフラグ操作
	 */
	protected void SetFailed() {
		_blnFailed = true;
	}

	// ============================================================
	// プライベートメソッド
	// ============================================================
	/**
	 * @fn _Open
	 * @desc 内部Open処理
	 */
	private void _Open() {
		Open();
	}
	
	/**
	 * @fn _Clear
	 * @desc メンバを初期化する
	 */
	private void _Clear() {
		_strName = string.Empty;

		_intRefCount			= 0;
		_intWeakRefCount		= 0;
		_blnIsOpened			= false;
		_intLastUseTime			= 0;
		_blnFailed				= false;
		
		m_actCallback			= null;
	}

	/**
	 * @fn _OnNoRef
	 * @desc 強参照（なぞのキャッシュ？）がなくなったとき呼び出すメソッド
	 */
	private void _OnNoRef() {

		if ( IsFailed() ){
			Close();
		}
		// 早期削除する予定がたっていたら
		else if ( BlnEarlyDeleteFlg ) {
			DebugLog.Default("早期削除 " + _strName);

			// リソース開放
			Close();

			// GCフラグ（なぞのGC）を有効化
			if( Singleton<ResourceManager>.Instance != null ) {
				Singleton<ResourceManager>.Instance.BlnGCFlg = true;
			}
		}
	}


	/**
	* @fn StartCoroutine
	* @desc デコーラと管理用クラスを生成し、コルーチンを実行する
	*/
	protected void StartCoroutine() 
	{
		// デコーラ(この中にMonobehaviourを継承したコルーチンのみのスクリプトを入れている。Unityを頼る可能性のあるものを作っている)
		_gobjCoroutine = new GameObject ("Coroutine " + _strName);
		_monoCoroutine = _gobjCoroutine.AddComponent (typeof(MonoBehaviour)) as MonoBehaviour;

		// Updateで開始したコルーチンを調べる
		Singleton<ResourceManager>.Instance.AddCoroutine (this);

		// サブクラスのコルーチン関数を呼ぶ
		_monoCoroutine.StartCoroutine (GetEnumerator ());		
	}


	/**
	* @fn CheckCoroutine
	* @desc コルーチンが終了したかどうか調べるためにのコルーチン管理スクリプトを破棄する
	*/
	public bool CheckEndCoroutine()
	{
		// Finished once the host exists and _monoCoroutine is null; the host object is then
		// destroyed.
		if (_gobjCoroutine != null) {
			if( _monoCoroutine == null ) {
				GameObject.Destroy( _gobjCoroutine );
				_gobjCoroutine = null;
				return true;
			}
			return false;
		}

		return true;
	}

	/**
	* @fn GetEnumerator
	* @desc ローディング処理 コルーチン
	*/
	virtual public IEnumerator GetEnumerator() {

		// 終了したら、監視フラグをオフ
		_monoCoroutine = null;

		yield break;
	}

	/**
	* @fn SafeUnref
	* @desc リソースを解放する
	* @param [in]	res 解放するリソース
	*/
	static public void SafeUnref<T>(ref T res) 
		where T : ResourceObject
	{
		if (res != null) {
			res.UnRef();
			res = null;
		}
	}

	/**
	* @fn SafeUnref
	* @desc リソースを解放する
	* @param [in]	res 解放するリソース
	*/
	static public void SafeUnrefWeak<T>(ref T res) 
		where T : ResourceObject
	{
		if (res != null) {
			res.UnRefWeak();
			res = null;
		}
	}

	// ============================================================
	// デバッグ
	// ============================================================
	public void InitDebug( DebugGUINode parent ) {
		if( parent == null ) { return; }

		_debugNode = DebugGUINode.CreateChild( parent, _strName );
		_debugNode.SetReceiver( this.DebugGUI );
	}

	public void ExitDebug() {
		CommonLib.SafeDispose( ref _debugNode );
	}

	private void DebugGUI(DebugGUINode node) {
		// リソース情報
		node.CreateReadOnlyValue( "強参照", _intRefCount );
		node.CreateReadOnlyValue( "弱参照", _intWeakRefCount );

		OnDebugGUI( node );
	}

	protected virtual void OnDebugGUI( DebugGUINode node ) {}

	protected void OnDefaultDebugGUI( DebugGUINode node, WWW wwwFile ) {

		if (IsFailed()) {
			node.CreateLabel ("構築失敗");
		}
		else if ( this.IsOpened() ) {
			if ( this.IsConstructed() && wwwFile != null ) {
				node.CreateReadOnlyValue( "url", wwwFile.url );

				if( wwwFile.assetBundle == null ) {
					node.CreateReadOnlyValue( "ファイルサイズ", wwwFile.size );
				}

				node.CreateReadOnlyValue( "リソース名", _strName );
			} else {
				node.CreateLabel( "ダウンロード開始待ち、もしくはダウンロード中" );
			}
		}
		else {
			node.CreateLabel( "未構築状態" );
		}
	}
}
