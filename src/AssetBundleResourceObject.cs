/*
 * Loads a resource the same way as its base class, but appends the bundle suffix to the requested
 * name.
 */
using System;
using UnityEngine;

public class AssetBundleResourceObject : AssetResourceObject
{
	public AssetBundleResourceObject( string name, bool isCache, Action<ResourceObject> act ) : base( name, isCache, act )
	{
	}
	
	public override string GetExtensionName()
	{
		return AssetResourceObject.BUNDLE_SUFFIX;
	}
}
