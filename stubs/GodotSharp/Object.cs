// Stand-in for Godot 3's Object, Node, MainLoop, SceneTree and Viewport: the node tree, signals,
// Set, frames, input and notifications, done in memory with no engine behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Godot
{
	public class Object
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private readonly Dictionary<string, List<(Object target, string method)>> connections = new Dictionary<string, List<(Object, string)>>();

		public virtual void _Notification(int what) { }

		public void Connect(string signal, Object target, string method)
		{
			if (!connections.TryGetValue(signal, out var list))
				connections[signal] = list = new List<(Object, string)>();
			list.Add((target, method));
		}

		/// <summary>
		/// Calls each connected method by name, private ones too, with the arguments converted to
		/// its parameters' types.
		/// </summary>
		public void EmitSignal(string signal, params object[] args)
		{
			if (!connections.TryGetValue(signal, out var list))
				return;

			foreach (var (target, method) in list.ToArray())
			{
				MethodInfo info = Hierarchy(target.GetType()).SelectMany(t => t.GetMethods(Members))
					.First(m => m.Name == method && m.GetParameters().Length == args.Length);
				object[] values = info.GetParameters().Select((p, i) => ConvertTo(args[i], p.ParameterType)).ToArray();
				try
				{
					info.Invoke(target, values);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		/// <summary>
		/// Sets a field or property by its own name, or by its Godot name ("rect_position" is
		/// RectPosition); an unknown name is ignored, as in Godot.
		/// </summary>
		public void Set(string property, object value)
		{
			string godotName = string.Concat(property.Split('_').Select(w => w.Length == 0 ? w : char.ToUpper(w[0]) + w.Substring(1)));
			foreach (string name in new[] { property, godotName })
			{
				foreach (Type type in Hierarchy(GetType()))
				{
					FieldInfo field = type.GetField(name, Members);
					if (field != null)
					{
						field.SetValue(this, ConvertTo(value, field.FieldType));
						return;
					}

					PropertyInfo prop = type.GetProperty(name, Members);
					if (prop != null && prop.CanWrite)
					{
						prop.SetValue(this, ConvertTo(value, prop.PropertyType));
						return;
					}
				}
			}
		}

		private static IEnumerable<Type> Hierarchy(Type type)
		{
			for (; type != null; type = type.BaseType)
				yield return type;
		}

		private static object ConvertTo(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type == typeof(NodePath))
				return new NodePath(value.ToString());
			return Convert.ChangeType(value, type);
		}
	}

	public class Node : Object
	{
		private readonly List<Node> children = new List<Node>();
		private Node parent;
		private SceneTree tree;
		private bool ready;

		public string Name { get; set; } = "";

		public virtual void _Ready() { }

		public virtual void _Process(float delta) { }

		public virtual void _Input(InputEvent @event) { }

		/// <summary>
		/// A node that joins the tree enters it with its children; each is ready after its
		/// children, once.
		/// </summary>
		public void AddChild(Node node)
		{
			node.parent = this;
			children.Add(node);
			if (tree != null)
				node.Enter(tree);
		}

		internal void Enter(SceneTree sceneTree)
		{
			tree = sceneTree;
			foreach (Node child in children.ToArray())
				child.Enter(sceneTree);

			if (!ready)
			{
				ready = true;
				_Ready();
			}
		}

		public Node GetParent() => parent;

		public IReadOnlyList<Node> GetChildren() => children;

		public SceneTree GetTree() => tree;

		/// <summary>
		/// Follows a relative path such as "Cont/TimerWindow/Timers" or "../Tween"; null where no
		/// node has it.
		/// </summary>
		public Node GetNode(NodePath path)
		{
			Node node = this;
			foreach (string name in path.ToString().Split('/'))
			{
				if (node == null)
					break;
				node = name == ".." ? node.parent : name == "." ? node : node.children.Find(c => c.Name == name);
			}
			return node;
		}

		public T GetNode<T>(NodePath path) where T : class => (T)(object)GetNode(path);

		public void PropagateNotification(int what)
		{
			_Notification(what);
			foreach (Node child in children.ToArray())
				child.PropagateNotification(what);
		}

		internal virtual void InternalProcess(float delta) { }

		internal List<Node> InTreeOrder()
		{
			var nodes = new List<Node> { this };
			foreach (Node child in children.ToArray())
				nodes.AddRange(child.InTreeOrder());
			return nodes;
		}
	}

	public class MainLoop : Object
	{
		public const int NotificationWmFocusIn = 1004;
		public const int NotificationWmFocusOut = 1005;
		public const int NotificationWmQuitRequest = 1006;
	}

	public class SceneTree : MainLoop
	{
		internal static SceneTree current;

		public Viewport Root { get; } = new Viewport { Name = "root" };

		/// <summary>
		/// Stand-in: set by Quit, so the host ends its run.
		/// </summary>
		public bool QuitCalled { get; private set; }

		/// <summary>
		/// A new run of the engine, with a new window.
		/// </summary>
		public SceneTree()
		{
			current = this;
			OS.NewWindow();
			Root.Enter(this);
		}

		public void Quit() => QuitCalled = true;

		/// <summary>
		/// Stand-in: one frame. Tweens advance, then every node's _Process runs in tree order, then
		/// each control that is new or has changed size emits "draw".
		/// </summary>
		public void Step(float delta)
		{
			List<Node> nodes = Root.InTreeOrder();
			foreach (Node node in nodes)
				node.InternalProcess(delta);
			foreach (Node node in nodes)
				node._Process(delta);
			foreach (Control control in nodes.OfType<Control>())
				control.DrawIfChanged();
		}
	}

	public class Viewport : Node
	{
		private Vector2 mousePosition;

		public bool TransparentBg { get; set; }

		public Vector2 GetMousePosition() => mousePosition;

		/// <summary>
		/// Hands an event to every node's _Input, in tree order.
		/// </summary>
		public void Input(InputEvent @event)
		{
			foreach (Node node in InTreeOrder())
				node._Input(@event);
		}

		/// <summary>
		/// Stand-in: the engine gives a mouse event to the control under the mouse; here the host
		/// names that control.
		/// </summary>
		public void GuiInput(Control target, InputEvent @event)
		{
			if (@event is InputEventMouse mouse)
				mousePosition = mouse.GlobalPosition;
			target.InternalGuiInput(@event);
			target._GuiInput(@event);
		}
	}
}
