// Plain stand-in for the Futile renderer: sprites and containers only keep their values and their
// order, and the atlas manager knows which element names are loaded. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class Futile
{
    public static FAtlasManager atlasManager = new FAtlasManager();
}

public class FAtlasElement
{
    public string name;
}

public class FShader
{
    public string name;
    public FShader(string name) { this.name = name; }
}

public class FAtlasManager
{
    private readonly Dictionary<string, FAtlasElement> elements = new Dictionary<string, FAtlasElement>();

    public void AddElement(string name) => elements[name] = new FAtlasElement { name = name };

    public bool DoesContainElementWithName(string name) => elements.ContainsKey(name);

    public FAtlasElement GetElementWithName(string name) =>
        elements.TryGetValue(name, out var element) ? element : throw new Exception("Couldn't find element named '" + name + "'");

    /// <summary>Reads the atlas data file (a TexturePacker hash: "frames" keyed by image name) from the active mods.</summary>
    public void LoadAtlas(string path)
    {
        // Only element names come from the atlas: the .png must exist but is never read and frame
        // rectangles are ignored, whereas Futile loads the texture and builds each element's
        // rectangle and UVs from the frame data.
        string data = AssetManager.ResolveFilePath(path + ".txt");
        if (!File.Exists(data) || !File.Exists(AssetManager.ResolveFilePath(path + ".png")))
            throw new FileNotFoundException("Atlas not found: " + path);
        using var json = JsonDocument.Parse(File.ReadAllText(data));
        foreach (var frame in json.RootElement.GetProperty("frames").EnumerateObject())
            AddElement(Path.ChangeExtension(frame.Name, null));
    }

    /// <summary>A single image becomes one element named by its path.</summary>
    public void LoadImage(string path)
    {
        if (!File.Exists(AssetManager.ResolveFilePath(path + ".png")))
            throw new FileNotFoundException("Image not found: " + path);
        AddElement(path);
    }
}

public class FNode
{
    public float x, y, rotation, alpha = 1f, scaleX = 1f, scaleY = 1f;
    public bool isVisible = true;
    public FContainer container;
    public float scale { get => scaleX; set => scaleX = scaleY = value; }

    public void RemoveFromContainer() => container?.RemoveChild(this);

    /// <summary>Moves this node right after the other one in their shared container.</summary>
    public void MoveInFrontOfOtherNode(FNode other)
    {
        if (container == null || other.container != container || other == this) return;
        container.children.Remove(this);
        container.children.Insert(container.children.IndexOf(other) + 1, this);
    }
}

public class FContainer : FNode
{
    public List<FNode> children = new List<FNode>();

    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        children.Add(node);
        node.container = this;
    }

    public void RemoveChild(FNode node)
    {
        if (children.Remove(node)) node.container = null;
    }
}

public class FFacetElementNode : FNode
{
    public FAtlasElement element;
    public FShader shader;
    public Color color = Color.white;
}

public class FSprite : FFacetElementNode
{
    public FSprite(string elementName, bool quadType = true)
    {
        element = Futile.atlasManager.GetElementWithName(elementName);
    }
}

public class TriangleMesh : FSprite
{
    public struct Triangle
    {
        public int a, b, c;
        public Triangle(int a, int b, int c) { this.a = a; this.b = b; this.c = c; }
    }

    public Triangle[] triangles;
    public Vector2[] vertices;
    public Color[] verticeColors;
    public bool customColor;

    public TriangleMesh(string elementName, Triangle[] triangles, bool customColor, bool customUVs = false) : base(elementName)
    {
        this.triangles = triangles;
        this.customColor = customColor;
        int count = triangles.Max(t => Math.Max(t.a, Math.Max(t.b, t.c))) + 1;
        vertices = new Vector2[count];
        verticeColors = Enumerable.Repeat(Color.white, count).ToArray();
    }
}
