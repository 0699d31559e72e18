using System;
using System.Collections.Generic;

[Serializable]
public class GraphTreeNode<T>
{
    /// <summary>
    /// Gets the tree node key.
    /// </summary>
    /// <value>The key.</value>
    public T Key;

    /// <summary>
    /// The parents.
    /// </summary>
    [NonSerialized]
    public List<GraphTreeNode<T>> Parents;
    /// <summary>
    /// The children.
    /// </summary>
    [NonSerialized]
    public List<GraphTreeNode<T>> Children;

    /// <summary>
    /// Initializes a new instance of the <see cref="GraphTreeNode{T}"/> class.
    /// </summary>
    public GraphTreeNode()
    {
    }

    /// <summary>
    /// Only this constructor creates the lists. Nodes made by the parameterless constructor, or
    /// after deserialization, have null Parents and Children.
    /// </summary>
    public GraphTreeNode(T key)
    {
        Key = key;

        Parents = new List<GraphTreeNode<T>>();
        Children = new List<GraphTreeNode<T>>();
    }

    /// <summary>
    /// Links both directions; cycles and duplicate links are not prevented.
    /// </summary>
    public void AddChild(GraphTreeNode<T> node)
    {
        Children.Add(node);
        node.Parents.Add(this);
    }
}

[Serializable]
public class GraphTree<T>
{
    /// <summary>
    /// The roots.
    /// </summary>
    public List<GraphTreeNode<T>> Roots;

    /// <summary>
    /// Initializes a new instance of the <see cref="GraphTree{T}"/> class.
    /// </summary>
    public GraphTree()
    {
        Roots = new List<GraphTreeNode<T>>();
    }

    /// <summary>
    /// Add the specified root.
    /// </summary>
    /// <param name="root">Root.</param>
    public void Add(GraphTreeNode<T> root)
    {
        Roots.Add(root);
    }
}
