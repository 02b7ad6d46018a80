/*
 * Builds a generic tree in which each node holds a value, a child list, a link to its parent and a
 * depth level. The parent-taking constructor derives the level from the parent, and AddChild(T)
 * uses that constructor, so children made that way are linked and leveled automatically.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeNode<T>
{
    private T data;
    private List<TreeNode<T>> children;
    private TreeNode<T> parent;
    private int  level = -1;

    /// <summary>
    /// Counts every node built by either constructor for this T; nothing here ever decreases it.
    /// </summary>
    public static int NumberOfNodes = 0;

    public TreeNode(T data)
    {
        this.data = data;
        this.parent = null;
        this.level = 0;
        children = new List<TreeNode<T>>();
        NumberOfNodes++;
    }

    public TreeNode(TreeNode<T> parent, T data)
    {
        this.data = data;
        this.parent = parent;
        // A child of a root (level 0) gets level 1; the parent must not be null.
        this.level = parent.level + 1;
        children = new List<TreeNode<T>>();
        NumberOfNodes++;
    }

    public void AddChild(T data)
    {
        children.Add(new TreeNode<T>(this, data));
    }

    /// <summary>
    /// Adds the node unchanged, so its parent and level stay as its constructor set them.
    /// </summary>
    public void AddChild(TreeNode<T> newChild)
    {
        children.Add(newChild);
    }

    public TreeNode<T> GetChild(int i)
    {
        return children[i];
    }

    public int NumberOfChildren
    {
        get
        {
            return children.Count;
        }
    }

    public List<TreeNode<T>> Children
    {
        get
        {
            return children;
        }
    }

    public TreeNode<T> Parent
    {
        get
        {
            return parent;
        }
    }

    public T Data
    {
        get
        {
            return data;
        }
    }

    public int Level
    {
        get
        {
            return level;
        }
    }

    /// <summary>
    /// Climbs parent links upward and returns true only if the given node is a proper ancestor; the
    /// node itself and unrelated nodes give false.
    /// </summary>
    public bool IsDescendant(TreeNode<T> of)
    {
        if(this == of)
        {
            return false;
        }
        TreeNode<T> current = this;
        while (current.Parent != null)
        {
            current = current.Parent;
            if(current == of)
            {
                return true;
            }
        }

        return false;
    }
}
