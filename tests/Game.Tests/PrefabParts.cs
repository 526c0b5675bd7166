// Test helper: what prefabs hold for the code that loads them. The engine
// stand-in loads a prefab as a blank placeholder, the same object for each load of a path; these
// add to that placeholder the components and named children the game's code looks up, so each
// Instantiate clones them. Children are placeholders of their own (path + "/" + name), so nothing
// here is in the scene until the game instantiates it.
using System;
using UnityEngine;

public static class PrefabParts
{
	public static GameObject Prefab(string path, params Type[] components)
	{
		GameObject go = (GameObject)Resources.Load(path);
		foreach (Type t in components) if (go.GetComponent(t) == null) go.AddComponent(t);
		return go;
	}

	// A child of a prefab (or of a part of one), by a path below it: Part("Prefabs/X", "A/B", ...).
	public static GameObject Part(string prefab, string path, params Type[] components)
	{
		GameObject parent = Prefab(prefab);
		foreach (string name in path.Split('/'))
		{
			prefab += "/" + name;
			GameObject child = Prefab(prefab);
			if (child.transform.parent != parent.transform) child.transform.SetParent(parent.transform, false);
			parent = child;
		}
		foreach (Type t in components) if (parent.GetComponent(t) == null) parent.AddComponent(t);
		return parent;
	}

	public static Animation Clips(GameObject go, float length, params string[] names)
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string name in names) anim.AddClip(new AnimationClip { length = length }, name);
		return anim;
	}

	// What DialogBase needs: the scene's "Camera2D", and the base prefab with its opening clip and
	// the footer's buttons.
	public static void Dialogs()
	{
		if (GameObject.Find("Camera2D") == null) new GameObject("Camera2D");
		const string basePrefab = "Prefabs/Dialog/DialogBase";
		Clips(Prefab(basePrefab), 0.2f, "DialogOpen");
		Part(basePrefab, "SprMain", typeof(UISprite));
		foreach (string button in new[] { "EvtCenter", "EvtRight", "EvtLeft", "EvtTriRight", "EvtTriLeft" })
			Part(basePrefab, "SprFooter/" + button, typeof(UISprite), typeof(CustomButton));
	}

	// A tap on a dialog's footer button.
	public static void Tap(DialogBase dialog, DialogButtonPosition position)
	{
		EventDelegate.Execute(dialog.GetCustomButton(position).onClick);
	}
}
