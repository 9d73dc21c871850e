// Stand-in for the Unity player: builds the launch scene, runs frames at the game's rate and takes a
// person's actions, one a line, from the script named by the first argument or from stdin.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Player
{
	static readonly Regex sTarget = new Regex(@"^(\w+)(?:#(\d+))?\.(\w+)$");
	static readonly Regex sObject = new Regex(@"^(\w+)(?:#(\d+))?$");
	static readonly Regex sMember = new Regex(@"^(\w+)(?:\[(\d+)\])?$");

	static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Launch();
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			try
			{
				Do(line);
			}
			catch (ArgumentException e) when (e.TargetSite.DeclaringType == typeof(Player))
			{
				Console.WriteLine("[Player] " + e.Message);
			}
			catch (Exception e)
			{
				Console.WriteLine("[Exception] " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
			}
		}
		return 0;
	}

	// The launch scene: GameLaunch with the global object (InstanceMng) and UIUtility prefabs; Awake runs on activation.
	public static void Launch()
	{
		GameObject go = new GameObject("GameLaunch");
		go.SetActive(false);
		GameLaunch launch = go.AddComponent<GameLaunch>();
		launch.pfGlobalObject = Resources.Load("InstanceMng", typeof(GameObject)) as GameObject;
		launch.pfUIUtility = Resources.Load("UIUtility", typeof(GameObject)) as GameObject;
		go.SetActive(true);
	}

	public static void Do(string line)
	{
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		switch (cmd)
		{
		case "wait":
			EngineHost.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "click":
			try { Click(rest); }
			finally { EngineHost.Frame(); }
			break;
		case "type":
			TypeText(rest);
			break;
		case "tap":
			Tap(rest);
			break;
		case "touch":
			Drag(null, rest + " 0 0");
			break;
		case "drag":
			string[] w = rest.Split(' ', 2);
			if (w.Length > 1 && !float.TryParse(w[0], out _)) Drag(Object(w[0]), w[1]);
			else Drag(null, rest);
			break;
		case "screen":
			Console.Write(Screen());
			break;
		default:
			Console.WriteLine("unknown command: " + cmd);
			break;
		}
	}

	// A handler that takes a GameObject gets the button that sends it: the object of the named field of the
	// component (`click MessageBox.OnClickBtn btnOK`), else the component's own object.
	static void Click(string line)
	{
		string[] words = line.Split(' ', 2);
		string target = words[0];
		Match m = target.Contains("/") ? Match.Empty : sTarget.Match(target);
		if (!m.Success)
		{
			Object(target).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return;
		}
		MonoBehaviour c = FindInstance(m);
		MethodInfo method = null;
		foreach (MethodInfo mi in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
		{
			ParameterInfo[] ps = mi.GetParameters();
			if (mi.Name == m.Groups[3].Value && (ps.Length == 0 || ps.Length == 1 && ps[0].ParameterType == typeof(GameObject)))
				method = mi;
		}
		if (method == null) throw new ArgumentException("no public handler " + target);
		GameObject sender = c.gameObject;
		if (words.Length > 1)
		{
			object v = c;
			foreach (string part in words[1].Trim().Split('.'))
			{
				Match p = sMember.Match(part);
				FieldInfo f = v == null || !p.Success ? null : v.GetType().GetField(p.Groups[1].Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				v = f == null ? null : f.GetValue(v);
				if (v is System.Collections.IList list && p.Groups[2].Success) v = list[int.Parse(p.Groups[2].Value)];
			}
			sender = v is GameObject g ? g : v is Component k ? k.gameObject : throw new ArgumentException("no object field " + words[1]);
		}
		method.Invoke(c, method.GetParameters().Length == 0 ? null : new object[] { sender });
	}

	// The object of `Class[#n]` or at `path/to/object`.
	static GameObject Object(string target)
	{
		Match m = sObject.Match(target);
		GameObject go = m.Success ? FindInstance(m).gameObject : FindPath(target);
		if (go == null) throw new ArgumentException("no active object at " + target);
		return go;
	}

	// A tap on a world object, as LobbyControl passes on a press and release on it.
	static void Tap(string target)
	{
		GameObject go = Object(target);
		foreach (string message in new[] { "OnPress", "OnRelease", "OnClick" })
			go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
	}

	// A finger down at the screen point `x y`, moved by `dx dy` at most 10 pixels a frame, then lifted; the Input
	// stand-in holds it while the frames run. On a UI object it lies over that widget, which gets OnDrag for each step.
	static void Drag(GameObject widget, string args)
	{
		float[] v = args.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(a => float.Parse(a, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		if (v.Length != 4) throw new ArgumentException("touch x y, drag [Class[#n]|path] x y dx dy");
		Vector2 at = new Vector2(v[0], v[1]), by = new Vector2(v[2], v[3]);
		int steps = Math.Max(1, (int)Math.Ceiling(by.magnitude / 10f));
		UICamera.hoveredObject = widget;
		try
		{
			EngineHost.Touch(at);
			EngineHost.Frame();
			for (int i = 1; i <= steps && by != Vector2.zero; i++)
			{
				EngineHost.Touch(at + by * (i / (float)steps));
				if (widget != null) widget.SendMessage("OnDrag", by / steps, SendMessageOptions.DontRequireReceiver);
				EngineHost.Frame();
			}
		}
		finally
		{
			UICamera.hoveredObject = null;
			EngineHost.Touch(null);
		}
	}

	static void TypeText(string rest)
	{
		int sp = rest.IndexOf(' ');
		Match m = sTarget.Match(sp < 0 ? rest : rest.Substring(0, sp));
		if (!m.Success) throw new ArgumentException("type Class[#n].field text");
		MonoBehaviour c = FindInstance(m);
		FieldInfo f = c.GetType().GetField(m.Groups[3].Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		UIInput field = f == null ? null : f.GetValue(c) as UIInput;
		if (field == null) throw new ArgumentException("no UIInput field " + m.Groups[3].Value);
		field.value = sp < 0 ? "" : rest.Substring(sp + 1);
	}

	// The n-th live active instance of the class (or a subclass), walking the roots in creation order.
	static MonoBehaviour FindInstance(Match m)
	{
		string cls = m.Groups[1].Value;
		int n = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
		foreach (GameObject root in EngineHost.Roots)
		{
			if (root == null || !root.activeInHierarchy) continue;
			foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(false))
				if (c != null && IsA(c.GetType(), cls) && n-- == 0) return c;
		}
		throw new ArgumentException("no active instance " + cls + (m.Groups[2].Success ? "#" + m.Groups[2].Value : ""));
	}

	static bool IsA(System.Type t, string name)
	{
		for (; t != null; t = t.BaseType)
			if (t.Name == name) return true;
		return false;
	}

	static GameObject FindPath(string path)
	{
		string[] parts = path.Split(new[] { '/' }, 2);
		foreach (GameObject root in EngineHost.Roots)
		{
			if (root == null || !root.activeInHierarchy || root.name != parts[0]) continue;
			Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
			if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
		}
		return null;
	}

	// What the screen shows: the active objects with something shown, indented by hierarchy.
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in EngineHost.Roots)
			if (root != null && root.activeInHierarchy) Print(root.transform, 0, sb);
		return sb.ToString();
	}

	// Adds an object and its active children when something shown lies in that subtree.
	static bool Print(Transform t, int depth, StringBuilder sb)
	{
		int start = sb.Length;
		string state = Shown(t.gameObject);
		sb.Append(' ', depth * 2).Append(t.gameObject.name).Append(state).Append('\n');
		bool any = state.Length > 0;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeInHierarchy && Print(child, depth + 1, sb)) any = true;
		}
		if (!any) sb.Length = start;
		return any;
	}

	// A component the object carries; printing makes none (GetComponent on a placeholder would).
	static T Shown<T>(GameObject go) where T : Component
	{
		T[] all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	static string Shown(GameObject go)
	{
		StringBuilder s = new StringBuilder();
		UILabel label = Shown<UILabel>(go);
		if (label != null) s.Append(" label=\"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
		UISprite sprite = Shown<UISprite>(go);
		if (sprite != null) s.Append(" sprite=").Append(sprite.spriteName);
		UITexture tex = Shown<UITexture>(go);
		if (tex != null) s.Append(" texture=").Append(tex.mainTexture != null ? tex.mainTexture.name : "-");
		UIToggle toggle = Shown<UIToggle>(go);
		if (toggle != null) s.Append(" toggle=").Append(toggle.value);
		UIButton button = Shown<UIButton>(go);
		if (button != null) s.Append(" button=").Append(button.isEnabled ? "enabled" : "disabled");
		UIInput field = Shown<UIInput>(go);
		if (field != null) s.Append(" input=\"").Append(field.value).Append('"');
		return s.ToString();
	}
}
