using System;
using System.Collections.Generic;

namespace Graph
{
/// <summary>
/// A directed graph whose nodes are keyed by name.
/// </summary>
[Serializable]
public class GraphClassicDirected<N, E>
{
	private readonly Dictionary<string, Node<N, E>> _Nodes = new Dictionary<string, Node<N, E>>();

	public Node<N, E> AddNode(string key, N attributes)
	{
		var node = new Node<N, E> { Key = key, Attributes = attributes };
		_Nodes[key] = node;
		return node;
	}

	public bool HasNode(string key)
	{
		return _Nodes.ContainsKey(key);
	}

	/// <summary>
	/// The node of that key, or null.
	/// </summary>
	public Node<N, E> GetNode(string key)
	{
		Node<N, E> node;
		_Nodes.TryGetValue(key, out node);
		return node;
	}

	/// <summary>
	/// An arc from one node to another, added to the Output of the first and the Input of the second.
	/// </summary>
	public Arc<N, E> CreateArc(string from, string to)
	{
		var arc = new Arc<N, E> { From = _Nodes[from], To = _Nodes[to] };
		arc.From.Output.Add(arc);
		arc.To.Input.Add(arc);
		return arc;
	}

	public List<Node<N, E>> GetNodesThatHaveNotInputArcs()
	{
		var roots = new List<Node<N, E>>();
		foreach (var node in _Nodes.Values)
		{
			if (node.Input.Count == 0)
				roots.Add(node);
		}
		return roots;
	}

	/// <summary>
	/// How many nodes can be reached from the given ones along the arcs, the given ones included.
	/// </summary>
	public int GetDirectAccessibility(List<Node<N, E>> from)
	{
		var reached = new HashSet<Node<N, E>>();
		var stack = new Stack<Node<N, E>>(from);
		while (stack.Count > 0)
		{
			var node = stack.Pop();
			if (!reached.Add(node))
				continue;
			foreach (var arc in node.Output)
				stack.Push(arc.To);
		}
		return reached.Count;
	}

	public int GetCardinatity()
	{
		return _Nodes.Count;
	}
}
}
