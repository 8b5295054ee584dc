using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Small helpers the scene builders share: what the Unity editor does when a designer adds an
/// object, a component or a label to a scene or prefab.
/// </summary>
public static class Make
{
	/// <summary>A new object, under parent when one is given.</summary>
	public static GameObject Go(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>A new UI object (with a RectTransform), under parent when one is given.</summary>
	public static GameObject Ui(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>A new object holding one component of type T, under parent.</summary>
	public static T With<T>(string name, Transform parent = null) where T : Component
	{
		return Go(name, parent).AddComponent<T>();
	}

	/// <summary>A UI object holding one component of type T, under parent.</summary>
	public static T UiWith<T>(string name, Transform parent = null) where T : Component
	{
		return Ui(name, parent).AddComponent<T>();
	}

	/// <summary>A text label under parent.</summary>
	public static TextMeshProUGUI Label(string name, Transform parent, string text = "")
	{
		TextMeshProUGUI label = UiWith<TextMeshProUGUI>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>A UI image under parent, with a blank sprite.</summary>
	public static Image Image(string name, Transform parent)
	{
		Image image = UiWith<Image>(name, parent);
		image.sprite = Blank(name);
		return image;
	}

	/// <summary>A blank placeholder for missing art.</summary>
	public static Sprite Blank(string name)
	{
		Sprite sprite = new Sprite();
		sprite.name = name;
		return sprite;
	}

	/// <summary>A prefab (an asset: no Awake or Update until instantiated), built by build.</summary>
	public static GameObject Prefab(string name, System.Action<GameObject> build)
	{
		GameObject go = HostLoop.MakePrefab(new GameObject(name));
		build(go);
		return go;
	}
}
