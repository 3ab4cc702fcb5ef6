/*
 * A tree of named nodes addressed by dot-separated paths ("Portal.Level", "3.4.Object.0").
 * Each node may hold one value (bool, int or string) and any number of named children, kept in
 * the order they were added. Nodes are stored by reference: a node put with SetNode and filled
 * afterwards is filled inside the tree (Level.Save relies on it). DataTree is the root kind that
 * Storage saves and loads in binary form.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class DataTreeNode
{
    private enum ValueType : byte
    {
        None    = 0,
        Boolean = 1,
        Int32   = 2,
        String  = 3
    }

    private object _value;
    private readonly List<string> _names = new List<string>();
    private readonly Dictionary<string, DataTreeNode> _children = new Dictionary<string, DataTreeNode>();

    public DataTreeNode()
    {
    }

    /// <summary>
    /// Number of direct children (callers name them "0", "1", ... and iterate by index).
    /// </summary>
    public int Count()
    {
        return _names.Count;
    }

    #region Nodes

    /// <summary>
    /// The node at path; with create, missing nodes on the way are added. Null when missing.
    /// </summary>
    public DataTreeNode GetNode(string path, bool create = false)
    {
        DataTreeNode node = this;
        foreach (string name in path.Split('.'))
        {
            DataTreeNode child;
            if (!node._children.TryGetValue(name, out child))
            {
                if (!create)
                {
                    return null;
                }
                child = new DataTreeNode();
                node.AddChild(name, child);
            }
            node = child;
        }
        return node;
    }

    /// <summary>
    /// Puts node at path (the node itself, not a copy), replacing what is there; a null node
    /// is not added at a new path. Callers pass overwrite as true.
    /// </summary>
    public void SetNode(string path, DataTreeNode node, bool overwrite = true)
    {
        string name;
        DataTreeNode parent = GetParent(path, true, out name);
        if (parent._children.ContainsKey(name))
        {
            parent._children[name] = node;
        }
        else if (node != null)
        {
            parent.AddChild(name, node);
        }
    }

    public void Remove(string path)
    {
        string name;
        DataTreeNode parent = GetParent(path, false, out name);
        if (parent != null)
        {
            parent.RemoveChild(name);
        }
    }

    #endregion

    #region Values

    public bool GetBoolean(string path, bool defaultValue)
    {
        DataTreeNode node = GetNode(path);
        return node != null && node._value is bool ? (bool)node._value : defaultValue;
    }

    public void SetBoolean(string path, bool value, bool overwrite = true)
    {
        SetValue(path, value, overwrite);
    }

    public int GetInt32(string path, int defaultValue)
    {
        DataTreeNode node = GetNode(path);
        return node != null && node._value is int ? (int)node._value : defaultValue;
    }

    public void SetInt32(string path, int value, bool overwrite = true)
    {
        SetValue(path, value, overwrite);
    }

    public string GetString(string path, string defaultValue)
    {
        DataTreeNode node = GetNode(path);
        return node != null && node._value is string ? (string)node._value : defaultValue;
    }

    public void SetString(string path, string value, bool overwrite = true)
    {
        SetValue(path, value, overwrite);
    }

    private void SetValue(string path, object value, bool overwrite)
    {
        DataTreeNode node = GetNode(path, true);
        if (overwrite || node._value == null)
        {
            node._value = value;
        }
    }

    #endregion

    #region Binary form

    // Node layout: value type byte, the value, child count, then each child's name and node.
    protected void Write(BinaryWriter writer)
    {
        if (_value is bool)
        {
            writer.Write((byte)ValueType.Boolean);
            writer.Write((bool)_value);
        }
        else if (_value is int)
        {
            writer.Write((byte)ValueType.Int32);
            writer.Write((int)_value);
        }
        else if (_value is string)
        {
            writer.Write((byte)ValueType.String);
            writer.Write((string)_value);
        }
        else
        {
            writer.Write((byte)ValueType.None);
        }

        writer.Write(_names.Count);
        foreach (string name in _names)
        {
            writer.Write(name);
            _children[name].Write(writer);
        }
    }

    protected static DataTreeNode Read(BinaryReader reader)
    {
        DataTreeNode node = new DataTreeNode();
        ValueType type = (ValueType)reader.ReadByte();
        switch (type)
        {
            case ValueType.None:
                break;
            case ValueType.Boolean:
                node._value = reader.ReadBoolean();
                break;
            case ValueType.Int32:
                node._value = reader.ReadInt32();
                break;
            case ValueType.String:
                node._value = reader.ReadString();
                break;
        }

        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string name = reader.ReadString();
            node.AddChild(name, Read(reader));
        }
        return node;
    }

    /// <summary>
    /// Takes over another node's value and children (used after a whole tree was read).
    /// </summary>
    protected void Assign(DataTreeNode other)
    {
        _value = other._value;
        _names.Clear();
        _children.Clear();
        foreach (string name in other._names)
        {
            AddChild(name, other._children[name]);
        }
    }

    #endregion

    #region Helpers

    // The node that holds (or would hold) the path's last part; name gets that part.
    private DataTreeNode GetParent(string path, bool create, out string name)
    {
        int dot = path.LastIndexOf('.');
        name = path.Substring(dot + 1);
        return dot < 0 ? this : GetNode(path.Substring(0, dot), create);
    }

    private void AddChild(string name, DataTreeNode child)
    {
        _names.Add(name);
        _children[name] = child;
    }

    private void RemoveChild(string name)
    {
        if (_children.Remove(name))
        {
            _names.Remove(name);
        }
    }

    #endregion
}

public class DataTree : DataTreeNode, ISerializable
{
    // Marks the start of a saved tree, so a foreign or damaged file fails to load.
    private const int Signature = 0x31545444; // "DTT1"

    public DataTree()
    {
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Signature);
        Write(writer);
    }

    // The tree is replaced only once the whole file has been read; a failed read leaves it as it was.
    public void Deserialize(BinaryReader reader)
    {
        if (reader.ReadInt32() != Signature)
        {
            throw new InvalidDataException("not a data tree");
        }
        DataTreeNode root = Read(reader);
        Assign(root);
    }
}
