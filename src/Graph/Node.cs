using System;
using System.Collections.Generic;

namespace Graph
{
/// <summary>
/// A node of a directed graph: its attributes and the arcs that end and start at it.
/// </summary>
[Serializable]
public class Node<N, E>
{
	public string Key;
	public N Attributes;
	public List<Arc<N, E>> Input = new List<Arc<N, E>>();
	public List<Arc<N, E>> Output = new List<Arc<N, E>>();
}
}
