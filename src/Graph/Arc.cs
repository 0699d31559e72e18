/*
 * Links two graph nodes, carrying an edge payload of type E.
 */
using System;

namespace Graph
{
[Serializable]
public class Arc<N, E>
{
	public Node<N, E> From;
	public Node<N, E> To;
	public E Attributes;
}
}
