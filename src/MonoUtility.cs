/*
 * Hosts coroutines for static code on one lazily created GameObject. Each start increments
 * useCount and each Reset decrements it. At zero the object is destroyed and the one-shot callback
 * from setOnDestory runs, so every started coroutine needs one matching Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Monoヘルパーを使用します。
/// </summary>
public class MonoUtility{
	
	private static UnityEngine.GameObject _objMono = null;
	private static MonoBehaviour MonoInstance{
		get{
			if( _objMono == null ){
				_objMono = new UnityEngine.GameObject();
			}
			MonoBehaviour test = _objMono.GetComponent<MonoBehaviour>();
			if( test == null ){
				_objMono.AddComponent<MonoBehaviour>();
			}
			return _objMono.transform.GetComponent<MonoBehaviour>();
		}
	}
	private static Action _actDestroy = null;

	private static int useCount;

	public static void MonoStartCoroutine( IEnumerator act ){
		useCount++;
		MonoInstance.StartCoroutine( act );
		if( _objMono != null ){
			_objMono.name = "CoroutineObject_" + useCount;
		}
	}

	public static void Reset(){
		useCount--;
		// Clamping keeps an extra Reset from driving the count negative.
		if( useCount <= 0 ){
			useCount = 0;
			UnityEngine.Object.Destroy( _objMono );
			_objMono = null;
			if( _actDestroy != null ){
				_actDestroy();
				_actDestroy = null;
			}
		}
	}

	public static void setOnDestory( Action act ){
		_actDestroy = act;
	}
}
