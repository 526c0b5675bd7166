/*
 * MonoBehaviour singleton base. Instance finds a scene object of T and caches it, and each Awake
 * destroys any component that is not the cached instance.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;
	
	/// <summary>
	/// Gets the instance of T
	/// </summary>
	public static T Instance
	{
		get 
		{
			if (instance == null) 
			{
				instance = (T) GameObject.FindObjectOfType (typeof(T));
			}
			
			return instance;
			
		}
	}
	
	/// <summary>
	/// T のインスタンスを作る
	/// </summary>
	public static T CreateInstance()
	{
		if( null == instance )
		{
			var obj = new GameObject(typeof(T).Name);
			if( null != obj )
			{
				obj.AddComponent<T>();
				// AddComponent runs Awake, and its CheckInstance fills instance through the
				// Instance getter, so the new component is returned.
				return instance;
			}
		}
		
		return instance;
	}
	
	public virtual void Awake()
	{
		CheckInstance();
	}
	
	public virtual void OnDestroy()
	{
		Destroy( this );
	}
	
	protected bool CheckInstance()
	{		
		if( this == Singleton<T>.Instance )
		{
			return true;
		}
		
		Destroy(this);
		return false;
	}
}
