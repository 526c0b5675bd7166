/// <summary>
/// Singletonな子は　private CHILD_CLASSNAME() : base() { }を作る！！NewしなくていいようにAccessorを変える。
/// 
/// マルチスレッドによる同時アクセスは、static フィールドの初期化子とstatic コンストラクタで問題が解決される
/// </summary>

public class SingletonWithoutMono<T> where T : class, new()
{
	/// <summary>
	/// インスタンスを保持するためのフィールド
	/// </summary>
	protected static readonly T _instance;
		
	/// <summary>
	/// インスタンスを外部から参照するためプロパティ
	/// </summary>
	public static T Instance
	{
		get
		{
			return _instance;
		}
	}
	
	protected SingletonWithoutMono()
	{
		
	}
	
	/// <summary>
	/// Runs once per closed type T on first access, and the runtime serialises it across threads.
	/// </summary>
	static SingletonWithoutMono()
	{
		// Activator.CreateInstance<T> calls T's parameterless constructor.
		_instance = System.Activator.CreateInstance<T>();
	}

}
