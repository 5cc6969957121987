// Plain stand-in for the game's small value types and its RWCustom helpers.
using System;
using UnityEngine;

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
        public override string ToString() => $"({x}, {y})";
    }

    public static class Custom
    {
        public static RainWorld rainWorld;
        public static bool DistLess(Vector2 a, Vector2 b, float dist) => (a - b).magnitude < dist;
        public static Vector2 DegToVec(float deg) => new Vector2(Mathf.Sin(deg * Mathf.PI / 180f), Mathf.Cos(deg * Mathf.PI / 180f));
        public static Vector2 DirVec(Vector2 from, Vector2 to) => (to - from).normalized;

        /// <summary>Moves a value toward a target by a share of the gap plus a fixed tick, never past it.</summary>
        public static float LerpAndTick(float from, float to, float lerp, float tick)
        {
            from = Mathf.Lerp(from, to, lerp);
            return from < to ? Math.Min(from + tick, to) : Math.Max(from - tick, to);
        }
    }
}

public struct FloatRect
{
    public float left, bottom, right, top;
    public FloatRect(float left, float bottom, float right, float top) { this.left = left; this.bottom = bottom; this.right = right; this.top = top; }
    public Vector2 Center => new Vector2((left + right) / 2f, (bottom + top) / 2f);
}

public struct EntityID
{
    /// <summary>
    /// The game's EntityID also carries an alternate seed, written as a further part when set; this
    /// stub keeps only spawner and number.
    /// </summary>
    public int spawner, number;
    public EntityID(int spawner, int number) { this.spawner = spawner; this.number = number; }
    public override string ToString() => $"ID.{spawner}.{number}";
    public static EntityID FromString(string s)
    {
        string[] p = s.Split('.');
        return new EntityID(int.Parse(p[1]), int.Parse(p[2]));
    }
    public static bool operator ==(EntityID a, EntityID b) => a.spawner == b.spawner && a.number == b.number;
    public static bool operator !=(EntityID a, EntityID b) => !(a == b);
    public override bool Equals(object obj) => obj is EntityID id && id == this;
    public override int GetHashCode() => spawner * 100000 + number;
}

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;
    public WorldCoordinate(int room, int x, int y, int abstractNode) { this.room = room; this.x = x; this.y = y; this.abstractNode = abstractNode; }
    public RWCustom.IntVector2 Tile => new RWCustom.IntVector2(x, y);
    public string SaveToString() => $"{room}.{x}.{y}.{abstractNode}";
    public static WorldCoordinate FromString(string s)
    {
        string[] p = s.Split('.');
        return new WorldCoordinate(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[3]));
    }
}
