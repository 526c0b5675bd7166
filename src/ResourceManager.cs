/*
 * Keeps a registry of named resource objects in a 109-bucket hash table and decides when each is
 * closed or released. A resource enters the table when it gains its first weak reference and
 * leaves when its counts reach zero. Every frame, Update sweeps one bucket, closing or releasing
 * long-idle entries, and drops the weak hold taken on each resource whose loading coroutine has
 * finished. CreateResourceObject returns a registered object with the same name if one exists, and
 * otherwise builds a new one through reflection. Path helpers and debug menu pages are also
 * provided here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/**
 * @class ResourceManager
 * @desc resource manager class
 */
public class ResourceManager : Singleton<ResourceManager> {

	// =========================================
	// 定数
	
	public const int HASH_TABLE_SIZE = 109;	// リソースクラスのハッシュテーブルのサイズ。109は素数
	/// <summary>
	/// Multiplier for the rolling name hash in CalcGetHashVal; the table size of 109 is prime, so
	/// the modulo spreads names across buckets.
	/// </summary>
	public const int HASH_FUNC_MUL = 137;		// リソースクラスのハッシュキーを作るための乗数

	// ローカルのパス
	public static readonly string LOCAL_PATH = Application.persistentDataPath + "/";
	// ダウンロードURL
	public static string		DOWNLOAD_URL{ get{ return	AppConstant.RESOURCE_URL; } }


	// =========================================
	// 固有のクラス
	
	public class ResHashNode<T> : System.IEquatable<T> {

		/// <summary>
		/// Every resource whose name hashes to this bucket, compared by exact name.
		/// </summary>
		public List<T>	m_nodeItems = new List<T>();


		public ResHashNode() { }

		public bool Equals(T otherNode) { return false; }

		public List<T> NodeItems {
			get { return m_nodeItems; }
		}
	}

	public class ResHashTable<T> {
		
		private List<ResHashNode<T>>			m_table;		// 頻度分布表
		
		private int			_intHashTableSize = HASH_TABLE_SIZE;

		/**
		 * @fn コンストラクタ
		 * @desc コンストラクタ
		 * @param [in] hashTableSize ハッシュテーブルのサイズ
		 */
		public ResHashTable(int hashTableSize) {
			
			_intHashTableSize = hashTableSize;

			// Every bucket is created up front, so GetNode returns a list for any index in range
			// and callers can use NodeItems without a null check.
			m_table = new List<ResHashNode<T>>();

			for (int i = 0; i < _intHashTableSize; ++i) {
				ResHashNode<T> pNode = new ResHashNode<T>();
				m_table.Add(pNode);
			}
		}

		/**
		 * @fn プロパティ
		 * @desc テーブルサイズを返す
		 */
		public int IntTableSize {
			get {
				return _intHashTableSize;
			}
		}

		/**
		 * @fn ハッシュ値からノードを返す
		 * @param [in]	hashIndex ハッシュインデックス
		 * @return 成功の場合、ノードのポインタ
		 */
		public ResHashNode<T> GetNode(int hashIndex) {

			// Returns null outside 0..size-1; _GetHashIndex always yields 0..108, so the manager's
			// own lookups stay in range.
			if ( hashIndex >= 0 && hashIndex < _intHashTableSize ) {
				return m_table[hashIndex];
			}

			return null;
		}
	}		

	// =========================================
	// メンバ変数
	
	private ResHashTable<ResourceObject>	_resHashTable = new ResHashTable<ResourceObject>(HASH_TABLE_SIZE);		// ハッシュテーブル
	/// <summary>
	/// Cursor for the next bucket to sweep, always kept within 0..108 by a modulo on each advance.
	/// </summary>
	private int				_intCleaningIndex = 0;															// クリーニングを行っているハッシュテーブルのインデックス
	/// <summary>
	/// Set while Delete runs and cleared when it finishes, so nested Delete calls do nothing.
	/// </summary>
	private bool			_blnDeleting = false;															// 削除中かどうか

	// GCそのものを行うフラグ
	public bool				BlnGCFlg{ get; set; }


	// 監視用データ
	private List<ResourceObject>				_lstCloseObjects = new List<ResourceObject>();		// Close化するリソースリスト
	/// <summary>
	/// Scratch lists reused for each bucket sweep; matches are collected here first because closing
	/// or releasing can remove entries from the bucket being scanned.
	/// </summary>
	private List<ResourceObject>				_lstDetachObjects = new List<ResourceObject>();		// 削除予定のリソースリスト

	/// <summary>
	/// Resources that are still running a loading coroutine; each holds one extra weak reference
	/// from AddCoroutine until Update sees the coroutine end.
	/// </summary>
	private List<ResourceObject>				_lstCoroutineObjects = new List<ResourceObject>();	// コルーチンが終わって無いリソースリスト
	/// <summary>
	/// Staging list, because _lstCoroutineObjects cannot be changed while Update's foreach walks
	/// it.
	/// </summary>
	private List<ResourceObject>				_lstCoroutineEndObjects = new List<ResourceObject>();	// コルーチンが終わってチェックリストへのメッセージリスト

	/// <summary>
	/// Debug menu nodes created in Start or createDebugNode and disposed in OnDestroy.
	/// </summary>
	private DebugGUINode _debugNode;
	private DebugGUINode _customDebugAllocationNode;
	private DebugGUINode _customDebugClearUniquekey;

	// =========================================
	// メソッド
	
	/**
	 * @fn Awake
	 * @desc 生成時に、送られてくるメッセージ
	 */
	public override void Awake() {

		base.Awake();

		// Keeps the manager, and so the registry, alive across scene loads.
		DontDestroyOnLoad(gameObject);

		// メンバを初期化する
		_Clear();
	}

	/**
	 * @fn OnDestroy
	 * @desc 削除時に、送られてくるメッセージ
	 */
	public override void OnDestroy() {

		// 解放する
		Delete();
		
		// Delete runs before the nodes are disposed, so Unregist can still call ExitDebug on each
		// resource's own node.
		CommonLib.SafeDispose(ref _debugNode);
		CommonLib.SafeDispose(ref _customDebugAllocationNode);
		CommonLib.SafeDispose(ref _customDebugClearUniquekey);

		base.OnDestroy();
	}

	private void Start()
	{
		if(BuildInfo.IsEnableDebugMenu)
		{
			if(DebugManager.instance != null)
			{
				// Nodes are created only once, and Regist attaches each resource's debug node
				// under _debugNode.
				if(_debugNode == null)
				{
					_debugNode = DebugGUINode.CreateChild("ResourceManager");
					_debugNode.SetReceiver(OnDebugGUI);

					_customDebugAllocationNode = DebugGUINode.CreateChild("AllocationStats");
					_customDebugAllocationNode.SetReceiver(OnDebugGUI_Allocation);

					_customDebugClearUniquekey = DebugGUINode.CreateChild("Global Settings");
					_customDebugClearUniquekey.SetReceiver(OnDebugGUI_ClearUniqueKey);
				}
			}
			else
			{
				// The debug manager is not ready yet, so node creation is retried from a
				// coroutine; that path creates only the first two nodes.
				StartCoroutine(createDebugNode());
			}
		}
	}

	private IEnumerator createDebugNode()
	{
		// Yields once and resumes on the next frame whatever the yielded value is.
		yield return Singleton<DebugManager>.Instance != null;

		if(_debugNode == null)
		{
			_debugNode = DebugGUINode.CreateChild("ResourceManager");
			_debugNode.SetReceiver(OnDebugGUI);

			_customDebugAllocationNode = DebugGUINode.CreateChild("AllocationStats");
			_customDebugAllocationNode.SetReceiver(OnDebugGUI_Allocation);
		}
	}

	/**
	 * @fn Update
	 * @desc 更新時に、送られてくるメッセージ
	 */
	private void Update() {

		// One bucket is swept per frame, so all 109 are covered every 109 frames.
		CleanupOnSafe();

		foreach ( ResourceObject res in _lstCoroutineObjects ) {
			// True once the resource's coroutine object has been cleared, either by its enumerator
			// finishing or by Close; the helper GameObject is then destroyed.
			if (res.CheckEndCoroutine()) {
				_lstCoroutineEndObjects.Add(res);
			}
		}

		while( _lstCoroutineEndObjects.Count > 0 ) {
			ResourceObject res = _lstCoroutineEndObjects[0];

			_lstCoroutineObjects.Remove( res );
			_lstCoroutineEndObjects.RemoveAt( 0 );

			// Releases the weak hold taken in AddCoroutine; if no other references remain, this
			// unregisters and deletes the resource.
			res.UnRefWeak ();
		}
	}
	
	/**
	 * @fn Delete
	 * @desc リソースを全て解放するまで、ファイル更新するときなどリソースを解放したいときに呼ぶ
	 */
	public void Delete() {

		// 削除中なら何もしない
		if (_blnDeleting) {
			return;
		}

		// 削除加減中のフラグを立てる
		_blnDeleting = true;

		// Empties every bucket; each pass takes the last item so the list shrinks from the end.
		for (int i = 0; i < HASH_TABLE_SIZE; ++i) {

			ResHashNode<ResourceObject> node = _resHashTable.GetNode(i);

			List<ResourceObject> items = node.NodeItems;

			// Unregist must come before UnRefWeak: it removes the item from this list even when
			// other references remain, which is what lets the while loop end. UnRefWeak then
			// deletes the object only if both of its counts reach zero.
			while( items.Count > 0 ) {

				var next = items[items.Count - 1];

				// 検索用リストからは削除
				Unregist(next);

				// UnRefWeak で本体が削除される
				next.UnRefWeak();
				next = null;
			}
		}

		_blnDeleting = false;
	}

	/**
	 * @fn ResouceObject登録
	 * @param [in] pResouceObject 登録するResouceObject
	 * @return 成功の場合true
	 */
	public bool Regist(ResourceObject resouceObj) {

		// Null or empty-named objects are rejected because the name is the hash key.
		if ( resouceObj == null || resouceObj.GetName() == string.Empty ) {
			return false;
		}

		// リソースクラスのハッシュ値を求める
		int hashIndex = _GetHashIndex(resouceObj.GetName());

		// ハッシュノードを取得
		ResHashNode<ResourceObject> hashNode = _resHashTable.GetNode(hashIndex);

		// 見つかるかどうかを検索
		var itemIndex = hashNode.NodeItems.FindIndex(obj=>obj.Equals(resouceObj));

		// 見つからないとき
		if (itemIndex == -1) {

			// ノードのアイテムに登録
			hashNode.NodeItems.Add(resouceObj);

			// debugメニューに子メニューを追加
			if(BuildInfo.IsEnableDebugMenu) {
				// _debugNode is still null before Start runs; InitDebug returns early in that
				// case.
				resouceObj.InitDebug(_debugNode);
			}

			return true;
		}

		return false;
	}

	/**
	 * @fn ResouceObject登録解除
	 * @param [in] pResouceObject 登録を解除するResouceObject
	 * @return 解除に成功した場合true
	 */
	public bool Unregist(ResourceObject resouceObj) {

		// Found entries are removed, then closed, and then their debug node is disposed. A second
		// call for the same object finds nothing and returns false.
		if ( resouceObj == null || resouceObj.GetName() == string.Empty ) {
			return false;
		}

		// リソースクラスのハッシュ値を求める
		int hashIndex = _GetHashIndex(resouceObj.GetName());
		
		// ハッシュノードを取得
		ResHashNode<ResourceObject> hashNode = _resHashTable.GetNode(hashIndex);

		// 登録されているかどうかを検索
		int itemIndex = hashNode.NodeItems.FindIndex(obj=>obj.Equals(resouceObj));

		// 見つかる時
		if (itemIndex != -1) {

			// ノードのアイテムから消す
			hashNode.NodeItems.RemoveAt(itemIndex);

			// なぜここで閉じる？
			resouceObj.Close();

			// デバッグメニュー残骸削除
			resouceObj.ExitDebug();

			return true;
		}

		return false;
	}

	/**
	 * @fn ハッシュ値の作成
	 * @param [in] resourceName リソース名（パスではない）
	 * @return ハッシュ値
	 */
	public static uint		CalcGetHashVal(string resourceName) {
		// Each character is lowercased, then h = h*137 + code, keeping only the low 32 bits. For
		// example, "ab" gives 97, then 97*137+98 = 13387, and 13387 % 109 = 89. Names differing
		// only in case share a bucket but stay separate entries.
		uint			intHashVal = 0;

		for (int i = 0; i < resourceName.Length; ++i) {

			// 小文字に変換
			char	c = char.ToLower(resourceName[i]);

			// Unicodeに変換
			uint	intCode = Convert.ToUInt32( c );

			// ハッシュ半千を乗算して足す
			intHashVal = (uint)((intHashVal * HASH_FUNC_MUL) + intCode);
		}

		return intHashVal;
	}

	/**
	 * @fn リソース名からResourceObjectを探す
	 * @param [in] resourceName リソース名（パスではない）
	 * @return ResourceObjectのポインタ
	 */
	public ResourceObject	FindResource(string resourceName) {
		// Only the bucket is case-insensitive; Find still needs an exact name match.
		if (resourceName == string.Empty) {
			return null;
		}

		// リソースクラスのハッシュ値を求める
		int intHashIndex = _GetHashIndex(resourceName);
		
		// ハッシュノードを取得
		ResHashNode<ResourceObject> hashNode = _resHashTable.GetNode(intHashIndex);

		// returnで変えるのでちょっと面倒
		List<ResourceObject> items = hashNode.NodeItems;
		// Returns the first exact-name match in the bucket, or null.
		var res = items.Find( obj => obj.GetName () == resourceName );

		return res;
	}
	

	/**
	 * ハッシュテーブルのインデックス
	 * @fn ハッシュテーブルのインデックスを使ったクリーニング
	 * @desc ハッシュテーブルのインデックスを使ったクリーニング、毎フレーム呼ぶな
	 */
	public void CleanupOnSafe() {

		// ハッシュテーブルのインデックスを使ってクリーニングを実行
		_CleanupByHashIndex(_intCleaningIndex, 10000);

		// ハッシュテーブルのクリーニングインデックスを更新
		_intCleaningIndex = (_intCleaningIndex + 1) % HASH_TABLE_SIZE;

		// ガベージコレクトフラグがオンならGCを行う
		if (BlnGCFlg) {
			// The flag is cleared before collecting, so one request triggers one collection;
			// _OnNoRef sets it when a resource is deleted early.
			BlnGCFlg = false;

			DebugLog.Default("ガベージコレクト開始 " + GC.GetTotalMemory(false).ToString());
			GC.Collect();
			DebugLog.Default("ガベージコレクト終了 " + GC.GetTotalMemory(false).ToString());
		}
	}

	/**
	 * @fn 安心した時のクリーニング
	 * @desc 安心した時のクリーニング
	 */
	public void CleanupOnWarn() {
		// Sweeps three consecutive buckets with a 5-second threshold and advances the shared
		// cursor past them.
		_CleanupByHashIndex((_intCleaningIndex + 0) % HASH_TABLE_SIZE, 5000);
		_CleanupByHashIndex((_intCleaningIndex + 1) % HASH_TABLE_SIZE, 5000);
		_CleanupByHashIndex((_intCleaningIndex + 2) % HASH_TABLE_SIZE, 5000);

		_intCleaningIndex = (_intCleaningIndex + 3) % HASH_TABLE_SIZE;
	}

	/**
	 * @fn 結構きわどいクリーニング
	 * @desc 結構きわどいクリーニング
	 */
	public void CleanupOnJust() {
		// A threshold of 0 catches every unreferenced entry whose last use was at least one whole
		// second ago; same-second entries are caught only by the early-delete branch.
		for ( int hashIndex=0; hashIndex<HASH_TABLE_SIZE; hashIndex++ ) {
			_CleanupByHashIndex( hashIndex, 0 );
		}
	}

	/**
	 * @fn 超危険なクリーニング
	 * @desc 超危険なクリーニング、最終処理
	 */
	public void CleanupOnDanger() {
		for ( int hashIndex=0; hashIndex<HASH_TABLE_SIZE; hashIndex++ ) {
			_CleanupByHashIndex( hashIndex, 0 );
		}

		// Same sweep as CleanupOnJust, followed by a forced collection.
		System.GC.Collect();
	}
	

	/**
	 * @fn 削除しているかどうかを返す
	 * @return 削除中かどうか
	 */
	public bool IsDeleting() {
		return _blnDeleting;
	}
	

	/**
	 * @fn ネットワーク復帰時に、失敗したリソースの再取得に失敗して、リソースが残ってしまうことがあるので、失敗してるリソースは再取得をかける
	 */
	public void ReloadFailedResource() {
		for ( int i=0; i<HASH_TABLE_SIZE; i++ ) {

			ResHashNode<ResourceObject> node = _resHashTable.GetNode(i);

			List<ResourceObject> items = node.NodeItems;

			// Failed entries are closed, which clears their failed flag, and then opened again.
			foreach ( ResourceObject item in items ) {
				if (item.IsFailed ()) {
					item.Close ();
					item.Open ();
				}
			}
		}
	}




	// =========================================
	// プライベートメソッド
	
	/**
	 * @fn _Clear
	 * @desc メンバを初期化する
	 */
	private void _Clear() {
		// Starts the bucket sweep from bucket 0.
		_intCleaningIndex = 0;
	}
	

	/**
	 * @fn リソース名のハッシュ値を返す
	 * @param [in] resourceName リソース名（パスではない）
	 * @return ハッシュ値
	 */
	private int _GetHashIndex(string resourceName) {
		// Reduces the 32-bit hash to a bucket index, always 0..108.
		int intHashIndex = (int)(CalcGetHashVal(resourceName) % HASH_TABLE_SIZE);

		return intHashIndex;
	}

	/**
	 * @fn _CleanupByHashIndex
	 * @desc 指定したハッシュテーブルのインデックスに未使用リソースをデストラクトする。
	 * @param [in] hashIndex ハッシュテーブルのインデックス
	 * @param [in] unusingTimeThreshold	使われなくなってから何秒で閉じるか
	 */
	private void _CleanupByHashIndex( int hashIndex, uint unusingTimeThreshold ) {

		// Only entries with no strong references are considered. Past the threshold, an opened
		// entry with more than one weak reference is closed but kept, and an entry with one weak
		// reference is released. Within the threshold, only early-delete entries with one weak
		// reference are released. Example: last used at 5000, now 16000, threshold 10000 gives
		// 11000 > 10000, so the entry qualifies.
		ResHashNode<ResourceObject> hashNode = _resHashTable.GetNode(hashIndex);

		List<ResourceObject> items = hashNode.NodeItems;

		// _lstCloseObjectsが、参照がなくなって、閉じても良いリソース
		_lstCloseObjects.Clear ();

		// _lstDetachObjectsが、参照がなくなって、閉じ＆解放して良いリソース
		_lstDetachObjects.Clear ();

		// アイテムの数が0より多い時(多分毎回回してるから、データが空でも回ってる処理)
		if (items.Count > 0) {

			// 現在の時刻
			uint	now = ResourceObject.GetCurrentTimeMsec();

			// ノードのアイテムを全て回る
			for ( int i=0; i<items.Count; ++i ) {
				
				// リソースオブジェクト
				ResourceObject res = items[i];

				// 強参照がされていなければ
				if ( res.GetRefCount() == 0 ) {

					// 時間がどれだけ経ったか
					uint	udf = now - res.GetLastUseTime();

					// 前回開いて以来、ある程度以上時間過ぎると
					if ( udf > unusingTimeThreshold ) {

						// 弱参照の数が1より多ければ
						if ( res.GetWeakRefCount() > 1 ) {

							// すでに開かれているのなら
							if ( res.IsOpened() ) {
								// Close候補に登録する
								_lstCloseObjects.Add( res );
							}
						}
						// 弱参照の数が１なら
						else {
							// 解放予定なら
							_lstDetachObjects.Add( res );
							}
					}
					// タイマー経過時間以下の場合
					else {

						// 早期削除予定で参照が1なら
						if ( res.BlnEarlyDeleteFlg && (res.GetWeakRefCount() == 1) ) {

							// 解放予定に入れる
							_lstDetachObjects.Add( res );
						}
					}
				}
			}

			// Close予定リストを回して、全部閉じる
			for ( int i=0; i<_lstCloseObjects.Count; ++i ) {
				// Closing leaves the entry registered, so it can be opened again later.
				ResourceObject res = _lstCloseObjects[i];

				res.Close();
			}
			
			// Close予定リストをクリアする
			_lstCloseObjects.Clear ();


			// 解放予定リストを回して、全部弱参照を外す
			// _lstDetachObjectsのリソースは、後ろからどんどんなくなっていく
			for ( int i=0; i<_lstDetachObjects.Count; ++i ) {
				ResourceObject res = _lstDetachObjects[i];

				// With the last weak reference gone and no strong ones, UnRefWeak unregisters the
				// entry, removing it from items, and deletes it.
				res.UnRefWeak ();
			}
		
			// 解放予定リストをクリアする
			_lstDetachObjects.Clear ();
		}
	}


	/**
	* @fn AddCoroutine
	* @param [in] res コルーチンの終了を監視するResourceObject
	*/
	public void AddCoroutine(ResourceObject res) {
		// The weak hold keeps the resource registered and stops a sweep from releasing it while
		// its coroutine runs; Update drops it later.
		res.AddRefWeak();
		_lstCoroutineObjects.Add (res);
	}

	/**
	* @fn Resource作成
	* @desc 本作成関数 キャッシュ有り
	* @param [in] name リソースの名前
	* @param [in] act 生成時に呼ばれるAction
	* 返り値 この各リソースのTのポインタを返します
	*/
	public T CreateResourceObject<T>(string name, Action<ResourceObject> act) where T : ResourceObject{
		// Both public creators go through the same name lookup; the flag only reaches the
		// constructor of a newly built object.
		return createResourceObject<T>(name, true, act);
	}

	/**
	* @fn Resource作成
	* @desc 本作成関数 キャッシュ無し
	* @param [in] name リソースの名前
	* @param [in] act 生成時に呼ばれるAction
	* 返り値 この各リソースのTのポインタを返します
	*/
	public T CreateResourceObjectNoCache<T>(string name, Action<ResourceObject> act = null) where T : ResourceObject{
		return createResourceObject<T>(name, false, act);
	}

	/**
	* @fn Resource作成
	* @desc 本作成関数
	* @param [in] name リソースの名前
	* @param [in] isCache キャッシュを利用するかどうか
	* @param [in] act 生成時に呼ばれるAction
	* 返り値 この各リソースのTのポインタを返します
	*/
	private T createResourceObject<T>(string name, bool isCache, Action<ResourceObject> act) where T : ResourceObject{
		if (string.IsNullOrEmpty (name)) {
			DebugLog.Error("名前が指定されていない");
			return null;
		}

		// 名前から既に検索をかける
		ResourceObject res = FindResource(name);
		
		// 同じものがあった
		if (res != null) {

			// デバッグログ
			DebugLog.Default("「" + name + "」はキャッシュを使います");

			// リソースをジェネリクスに変換
			T t_res = res as T;

			// 変換結果がNullじゃない
			if (t_res != null){

				// actionを登録
				t_res.AddAction(act);

				// 失敗済みなら
				if (t_res.IsFailed()) {	
					// Reopening a failed entry gives the added action another chance to run.
					DebugLog.Default("が、前回が失敗だったので再読み込み！");
					t_res.Close ();
					t_res.Open ();
				}
				// 構築済みなら
				else if (t_res.IsConstructed()) {

					// callback呼ぶ
					t_res.CallAction ();
				}
			}

			return t_res;
		}
		
		// リソースの型を入手
		Type type = typeof( T );

		// リソースのコンストラクタを入手
		ConstructorInfo construct = type.GetConstructor(new Type[] { typeof(string), typeof(bool), typeof(Action<ResourceObject>)});

		if( construct == null ) {
			DebugLog.Error("コンストラクタが定義されていません。");
			return null;
		}

		// 生成、弱参照を持たせます
		T pResource = construct.Invoke(new object[] { name, isCache, act }) as T;

		// The first weak reference registers the new object in its bucket, because AddRefWeak
		// calls Regist when the count is 0.
		pResource.AddRefWeak ();

		// 使ったとマークを残す
		pResource.Use ();

		return pResource;
	}
	
	/**
	 * ローカルのパスを返す
	 * */
	public static string GetLocalPath(string path) {
		// Appends the relative path to the persistent data folder plus "/", for example "a.txt" to
		// LOCAL_PATH + "a.txt".
		return LOCAL_PATH + path;
	}

	/**
	 * ダウンロード用のURL(AssetBundle)
	 * */
	public static string GetDownloadURL(string path) {
		// Builds the asset bundle address as the base URL, then the platform folder, then the
		// path.
		return DOWNLOAD_URL + AppConstant.PLATFORM_NAME + "/" + path;
	}

	/**
	 * rawdata用のURL
	 * */
	public static string GetRawdataURL(string path) {
		// Uses the same "resource/rawdata/" relative part that GetAWSPath returns.
		return AppConstant.BUCKET_RESOURCE_URL + "resource/rawdata/" + path;
	}

	/**
	 * rawdata用のローカルパス
	 * */
	public static string GetRawdataLocalPath(string path) {
		// Local mirror of raw data under a "rawdata/" folder inside LOCAL_PATH.
		return LOCAL_PATH + "rawdata/" + path;
	}

	/**
	 * rawdataのツール用のパス(なんかの処理に使いたそう)
	 * */
    public static string GetAWSPath( string path ) {
        // Returns only the relative part, without a base URL or local folder.
        return "resource/rawdata/" + path;
    }

	// ============================================================
	// デバッグGUI / INITIALIZE SYSTEM 
	// ============================================================


	/**
	 * @fn OnDebugGUI
	 * @desc デバッグGUIの中に出すアイテム
	 * @param [in] node 登録する親のノード
	 */
	protected virtual void OnDebugGUI( DebugGUINode node ) {
	}

	// メモ
//	delta means time elapsed since last collect measured in seconds.
//	lastDeltaTime is the length of the last garbage collect cycle in seconds.

	private float lastCollect;
	/// <summary>
	/// Collection count seen at the previous draw; a change means a generation-0 collection
	/// happened in between.
	/// </summary>
	private float lastCollectNum;
	private float delta;
	private float lastDeltaTime;
	// 毎秒増加メモリ
	private int allocRate;
	// かき集める前に使っていたメモリ
	private int lastAllocMemory;
	// 前回メモリ量を記録した時刻
	private float lastAllocSet = -9999f;
	// かき集め後に使っているメモリ
	private int allocMem;
	// かき集め後に使っていたメモリ？
	private int collectAlloc;
	// メモリのピーク
	private int peakAlloc;


	/// <summary>
	/// Recomputes statistics on each draw of the page. When a collection is detected, delta becomes
	/// the seconds since the previous detected one, and collectAlloc keeps the previous draw's
	/// total, the memory in use before the collection.
	/// </summary>
	private void OnDebugGUI_Allocation(DebugGUINode node) {

		
		// 前半はGCMemoryプロファイラ用のコード。
		// GCアロケーション頻度とGCフレームを計算します
		int count = GC.CollectionCount(0);

		if (lastCollectNum != count) {		// GCが実行された？
			lastCollectNum = count;
			delta = Time.realtimeSinceStartup - lastCollect;
			lastCollect = Time.realtimeSinceStartup;
			lastDeltaTime = Time.deltaTime;
			collectAlloc = allocMem;
		}

		// かき集め直後
		allocMem = (int)GC.GetTotalMemory(false);

		// かき集め直後より大きかったら更新
		peakAlloc = allocMem > peakAlloc ? allocMem : peakAlloc;

		// 前回の計算から0.3秒経過していれば
		if (Time.realtimeSinceStartup - lastAllocSet > 0.3F) {

			int diff = allocMem - lastAllocMemory;

			lastAllocMemory = allocMem;
			lastAllocSet = Time.realtimeSinceStartup;


			// 前と同じかもしくは増えていれば
			//  allocRate<0 は、大抵GC起きます。
			if (diff >= 0) {
				allocRate = diff;
			}
		}

		string entry;

		// entryにメモリの値を記載
		// allocMemを表示
		entry = "Currently allocated\n(mb)";
		// Divides by 1000*1000, so values are decimal megabytes rounded to whole numbers; for
		// example, 52,400,000 bytes shows as "52".
		node.CreateReadOnlyValue (entry,  (allocMem / (1000.0f * 1000.0f)).ToString("0"));

		// collectAllocを表示
		entry = "Peak allocated\nmb (last collect" + (collectAlloc / (1000.0f*1000.0f)).ToString("0") + " mb)";
		node.CreateReadOnlyValue (entry, (collectAlloc / (1000.0f*1000.0f)).ToString("0"));

		// allocRateを表示（できるだけ0だとよい？）
		entry = "Allocation rate\n(mb)";
		node.CreateReadOnlyValue (entry,  (allocRate / (1000.0f * 1000.0f)).ToString("0"));

		// GCが起きる頻度を表示（対した意味は無い）
		entry = "Collection frequency\n(s)";
		node.CreateReadOnlyValue (entry, delta.ToString("0.00"));

		// GCが起きる頻度をfpsで表示（何かに使いたそう）
		entry = "Last collect delta\ns (" + (1.0f/lastDeltaTime).ToString("0.0") + " fps)";
		node.CreateReadOnlyValue (entry, lastDeltaTime.ToString("0.000"));

		// fpsどれだけ出てるか
		entry = "fps\n(fps)";
		node.CreateReadOnlyValue (entry, (1.0f / Time.deltaTime).ToString ("0.0"));

		// ここから追加

		// Unity側のメモリの使用量
		entry = "Unity メモリ\n(MB)";
		// This line uses 1024*1024, so the heap figure is in binary megabytes, shown next to total
		// system memory.
		node.CreateReadOnlyValue (entry, Profiler.usedHeapSize / (1024 * 1024) + " / " + SystemInfo.systemMemorySize);

		// persistentDataPath: タスクをやめても消さないテンポラリログ
		entry = "persistentDataPath";
		node.CreateReadOnlyValue (entry, Application.persistentDataPath);

		// 実行可能ファイルやリソースパスが含まれている、読み込み専用のフォルダのパス
		entry = "dataPath";
		node.CreateReadOnlyValue (entry, Application.dataPath);

		// アプリケーションのStreamingAssetsフォルダが置かれているフォルダへのパス
		entry = "streamingAssetsPath";
		node.CreateReadOnlyValue (entry, Application.streamingAssetsPath);

		// データの一時保存に使用できるキャッシュ用の別フォルダであるtemporaryCachePath
		entry = "temporaryCachePath";
		node.CreateReadOnlyValue (entry, Application.temporaryCachePath);

		// システム情報
		entry = "deviceModel";
		node.CreateReadOnlyValue (entry, SystemInfo.deviceModel);
		entry = "deviceName";
		node.CreateReadOnlyValue (entry, SystemInfo.deviceName);
		entry = "deviceType";
		node.CreateReadOnlyValue (entry, SystemInfo.deviceType);
		entry = "operatingSystem";
		node.CreateReadOnlyValue (entry, SystemInfo.operatingSystem);
		entry = "processorType";
		node.CreateReadOnlyValue (entry, SystemInfo.processorType);
		entry = "processorCount";
		node.CreateReadOnlyValue (entry, SystemInfo.processorCount);
		entry = "graphicsMemorySize";
		node.CreateReadOnlyValue (entry, SystemInfo.graphicsMemorySize);
		entry = "graphicsDeviceName";
		node.CreateReadOnlyValue (entry, SystemInfo.graphicsDeviceName);
		entry = "graphicsDeviceVendor";
		node.CreateReadOnlyValue (entry, SystemInfo.graphicsDeviceVendor);
		entry = "graphicsDeviceVersion";
		node.CreateReadOnlyValue (entry, SystemInfo.graphicsDeviceVersion);
		entry = "graphicsShaderLevel";
		node.CreateReadOnlyValue (entry, SystemInfo.graphicsShaderLevel);
		entry = "graphicsPixelFillrate";
		node.CreateReadOnlyValue (entry, SystemInfo.graphicsPixelFillrate);
		entry = "supportsShadows";
		node.CreateReadOnlyValue (entry, SystemInfo.supportsShadows);
		entry = "supportsRenderTextures";
		node.CreateReadOnlyValue (entry, SystemInfo.supportsRenderTextures);
		entry = "supportsImageEffects";
		node.CreateReadOnlyValue (entry, SystemInfo.supportsImageEffects);
		entry = "supportedRenderTargetCount";
		node.CreateReadOnlyValue (entry, SystemInfo.supportedRenderTargetCount);

		entry = "deviceUniqueIdentifier";
		node.CreateReadOnlyValue (entry, SystemInfo.deviceUniqueIdentifier);
	}

	private void OnDebugGUI_ClearUniqueKey(DebugGUINode node) {

		// The debug menu is closed and its option hidden.
		if (node.CreateCommandLabel<int> ("デバッグ非表示(一括)", 0, null)) {
			DebugLog.Default( "disable debug" );
			DebugManager.GetDebugMenuStatic().Close();
			DebugManager.SetDebugOptionShow(false);
		}

		// Deletes both stored keys and resets the tutorial flag; the button below deletes only the
		// two keys.
		if (node.CreateCommandLabel<int> ("初期化 (フル)", 0, null)) {
			DebugLog.Default( "clear unique key" );
			PlayerPrefsWrapper.WrapPPrefs.DeleteKey (PlayerPrefsWrapper.EnumApiCookie.UNIQUE);
			PlayerPrefsWrapper.WrapPPrefs.DeleteKey (PlayerPrefsWrapper.EnumApiCookie.COOKIE);
			TutorialUtility.TutorialFlgUpdate (false);	// 全体チュートリアルへの導線もOFFを解除してあげる
		}

		if (node.CreateCommandLabel<int> ("初期化 (UNOなど)", 0, null)) {
			DebugLog.Default( "clear unique key" );
			PlayerPrefsWrapper.WrapPPrefs.DeleteKey (PlayerPrefsWrapper.EnumApiCookie.UNIQUE);
			PlayerPrefsWrapper.WrapPPrefs.DeleteKey (PlayerPrefsWrapper.EnumApiCookie.COOKIE);
		}
	}
}
