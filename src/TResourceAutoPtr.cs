/*
 * Holds one ResourceObject as a strong reference. Attach calls AddRef, which also adds a weak
 * reference and opens the resource, while Detach calls SafeUnref, which drops both references and
 * nulls the field. Reset switches targets, Dispose and the finalizer release the current one, and
 * ClonePtr makes a second holder with its own added reference.
 */
using System;
using UnityEngine;

public class TResourceAutoPtr<T> : IDisposable, ICloneable 
	where T : ResourceObject{

	// =========================================
	// メンバ変数
	
	private T	_res;
	

	// =========================================
	// プロパティ
	
	public T Ptr{
		set{
			Reset( value );
		}
		get{
			return _res;
		}
	}
	

	// ========================================
	// メソッド
	
	public TResourceAutoPtr() {
	}
	public TResourceAutoPtr(T res) {
		Attach( res );
	}
	
	~TResourceAutoPtr() {
		Detach();
	}

	public void Dispose() {
		Detach();
	}
	public object Clone() {
		return ClonePtr();
	}
	public TResourceAutoPtr<T> ClonePtr() {
		
		TResourceAutoPtr<T>	ptr = new TResourceAutoPtr<T>(_res);
		
		return ptr;
	}
	
	/// <summary>
	/// When the target is unchanged, nothing happens. Detaching first could delete a resource whose
	/// last reference this holder owns, and then attach the deleted object.
	/// </summary>
	public void Reset(T res) {
		// 指定した要素が同じならそのまま
		if( _res == res ) return;
		
		// デタッチ
		Detach();
		
		// アタッチ
		Attach( res );
	}
	public void Reset() {
		Detach();
	}
	
	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		
		if (obj.GetType() == typeof(T)) {
			T srcObj = (T)obj;
			return srcObj == _res;
		} 
		else if (obj.GetType() == GetType()) {
			TResourceAutoPtr<T> srcObj = (TResourceAutoPtr<T>)obj;
			return srcObj._res == _res;
		} 
		else {
			return false;
		}
		
	}
	public override int GetHashCode() {
		// Hashes the wrapped object, so two holders of the same resource hash alike, as Equals
		// treats them as equal.
		return _res != null ? _res.GetHashCode() : 0;
	}
	
	private void Attach(T res) {
		_res = res;
		
		// 参照を追加
		if( _res != null ) {
			_res.AddRef();
		}
	}
	private void Detach() {
		//  参照を解除
		ResourceObject.SafeUnref( ref _res );
	}
	
	// 指定したポインタを返す
	public static implicit operator T(TResourceAutoPtr<T> r) {
		// A null wrapper converts to null, which lets the operators below compare wrappers that
		// are themselves null.
		return	ReferenceEquals(r, null) ? null : r._res;
	}
	

	public static bool operator ==(TResourceAutoPtr<T> a, TResourceAutoPtr<T> b){
		// Compares the wrapped objects by reference, not the wrapper instances.
		return (T)a == (T)b;
	}
	
	public static bool operator !=(TResourceAutoPtr<T> a, TResourceAutoPtr<T> b){
		return (T)a != (T)b;
	}

	public static bool operator ==(TResourceAutoPtr<T> a, T b){
		return (T)a == b;
	}
	
	public static bool operator !=(TResourceAutoPtr<T> a, T b){
		return (T)a != b;
	}
	
	public static bool operator ==(T a, TResourceAutoPtr<T> b){
		return a == (T)b;
	}
	
	public static bool operator !=(T a, TResourceAutoPtr<T> b){
		return a != (T)b;
	}
}
