// Builds scene objects in code: only what a script finds by name, tag or type, or what a field
// binds. Art is a blank placeholder: a sprite is only a size.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class Build
{
	public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// Adds a script and fills its unset public or [SerializeField] fields of engine and plug-in
	// types (a GameObject, a sprite, a text, a button...) with a new child named after the field,
	// as the scene would have bound them.
	public static T Add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		Fill(c);
		return c;
	}

	public static void Fill(Component c)
	{
		Assembly engine = typeof(GameObject).Assembly;
		for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.FieldType.Assembly != engine) continue;
				if (f.GetValue(c) as UnityEngine.Object) continue;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, Obj(f.Name, c.transform));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform))
				{
					GameObject child = Obj(f.Name, c.transform);
					if (typeof(tk2dUIItem).IsAssignableFrom(f.FieldType)) child.AddComponent<BoxCollider>();
					f.SetValue(c, child.AddComponent(f.FieldType));
				}
			}
	}

	public static tk2dSprite Sprite(string name, Transform parent, float w, float h, float x = 0, float y = 0)
	{
		tk2dSprite s = Obj(name, parent, x, y).AddComponent<tk2dSprite>();
		s.size = new Vector2(w, h);
		return s;
	}

	public static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
	{
		Text t = Obj(name, parent, x, y).AddComponent<Text>();
		t.text = text;
		return t;
	}

	// A button: a click sends the method to the target, as its tk2dUIItem was set in the scene.
	public static tk2dUIItem Button(string name, Transform parent, GameObject target, string method, float x = 0, float y = 0, float w = 120, float h = 40)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		return Wire(go.AddComponent<tk2dUIItem>(), target, method);
	}

	public static tk2dUIItem Wire(tk2dUIItem item, GameObject target, string method)
	{
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		return item;
	}

	public static tk2dUIToggleControl Toggle(tk2dUIToggleControl toggle, GameObject target, string method)
	{
		toggle.sendMessageTarget = target;
		toggle.SendMessageOnToggleMethodName = method;
		return toggle;
	}

	public static PlayMakerFSM Fsm(GameObject go, string name)
	{
		PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
		fsm.FsmName = name;
		return fsm;
	}
}
