// Stand-in for the MMD4Mecanim model renderer plug-in, written from the game's callers
// (ModelComponent.cs, SingleModelComponent.cs, BlinkMorphHelper.cs). It holds the settings the game
// assigns and renders nothing; GetMorph hands out one Morph per name so the blink can run.
using System.Collections.Generic;
using UnityEngine;

public class MMD4MecanimModel : MonoBehaviour
{
	public class Morph
	{
		public float weight;
		public float weight2;
	}

	public class BulletPhysics
	{
		public MMD4MecanimInternal.Bullet.WorldProperty worldProperty;
	}

	public class Anim
	{
		public TextAsset animFile;
		public string animatorStateName;
	}

	public float importScale;
	public TextAsset modelFile;
	public TextAsset indexFile;
	public TextAsset vertexFile;
	public bool postfixRenderQueue;
	public bool updateWhenOffscreen;
	public BulletPhysics bulletPhysics;
	public Anim[] animList;

	readonly Dictionary<string, Morph> morphs = new Dictionary<string, Morph>();

	public Morph GetMorph(string name)
	{
		if (name == null) return null;
		if (!morphs.TryGetValue(name, out var m)) morphs[name] = m = new Morph();
		return m;
	}
}

public static class MMD4MecanimCommon
{
	/// <summary>Moves value toward target by at most step; true once it equals target.</summary>
	public static bool Approx(ref float value, float target, float step)
	{
		if (value < target) value = value + step < target ? value + step : target;
		else if (value > target) value = value - step > target ? value - step : target;
		return value == target;
	}
}

namespace MMD4MecanimInternal.Bullet
{
	public class WorldProperty { }
}
