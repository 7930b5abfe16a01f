/*
 * Turns map positions into cells and back. The float constructor does all the rounding through
 * Round, and the implicit Vector2 conversion calls it. The mixed == and != operators turn the cell
 * back into a Vector2, so a cell equals a position only when that position already sits on whole
 * numbers.
 */
using System;
using UnityEngine;

/// <summary>
/// Integer cell on the map grid. A map position (Vector2) and a cell convert both ways without a
/// cast: position to cell rounds each axis to the nearest whole number (halves go up), cell to
/// position is exact.
/// </summary>
[Serializable]
public struct Vector2i : IEquatable<Vector2i>
{
    public int x;
    public int y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Each axis goes through Round. For example, (2.5, -2.5) becomes (3, -2), because -2.5 + 0.5
    /// is -2.0, and 1.49 becomes 1.
    /// </summary>
    public Vector2i(float x, float y)
    {
        this.x = Round(x);
        this.y = Round(y);
    }

    public static Vector2i zero { get { return new Vector2i(0, 0); } }
    public static Vector2i one { get { return new Vector2i(1, 1); } }
    public static Vector2i up { get { return new Vector2i(0, 1); } }
    public static Vector2i down { get { return new Vector2i(0, -1); } }
    public static Vector2i left { get { return new Vector2i(-1, 0); } }
    public static Vector2i right { get { return new Vector2i(1, 0); } }

    public static float Distance(Vector2i a, Vector2i b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        // The differences are taken as whole numbers and then turned into floats. For example,
        // cells (0, 0) and (3, 4) are 5 apart.
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    public static int Dot(Vector2i a, Vector2i b)
    {
        return a.x * b.x + a.y * b.y;
    }

    public static Vector2i operator +(Vector2i a, Vector2i b) { return new Vector2i(a.x + b.x, a.y + b.y); }
    public static Vector2i operator -(Vector2i a, Vector2i b) { return new Vector2i(a.x - b.x, a.y - b.y); }
    public static Vector2i operator -(Vector2i a) { return new Vector2i(-a.x, -a.y); }
    /// <summary>
    /// Adding a Vector2 gives a position, not a cell, so the sum is never rounded.
    /// </summary>
    public static Vector2 operator +(Vector2i a, Vector2 b) { return (Vector2)a + b; }
    public static Vector2i operator *(Vector2i a, int d) { return new Vector2i(a.x * d, a.y * d); }
    public static Vector2i operator *(int d, Vector2i a) { return new Vector2i(a.x * d, a.y * d); }
    public static bool operator ==(Vector2i a, Vector2i b) { return a.x == b.x && a.y == b.y; }
    public static bool operator !=(Vector2i a, Vector2i b) { return !(a == b); }
    // A cell against a free position compares them as positions.
    public static bool operator ==(Vector2 a, Vector2i b) { return a == (Vector2)b; }
    public static bool operator !=(Vector2 a, Vector2i b) { return a != (Vector2)b; }
    /// <summary>
    /// Position (2.4, 3) rounds to cell (2, 3), but it is still not equal to that cell.
    /// </summary>
    public static bool operator ==(Vector2i a, Vector2 b) { return (Vector2)a == b; }
    public static bool operator !=(Vector2i a, Vector2 b) { return (Vector2)a != b; }

    public static implicit operator Vector2(Vector2i v) { return new Vector2(v.x, v.y); }
    /// <summary>
    /// This conversion rounds, because it calls the float constructor. For example, (1.5, 0.49)
    /// becomes (2, 0).
    /// </summary>
    public static implicit operator Vector2i(Vector2 v) { return new Vector2i(v.x, v.y); }

    public bool Equals(Vector2i other) { return x == other.x && y == other.y; }
    public override bool Equals(object obj) { return obj is Vector2i && Equals((Vector2i)obj); }
    /// <summary>
    /// For example, (1, 2) hashes to 397 ^ 2, which is 399.
    /// </summary>
    public override int GetHashCode() { return (x * 397) ^ y; }
    public override string ToString() { return "(" + x + ", " + y + ")"; }

    static int Round(float f)
    {
        // Adding half and taking the floor rounds every half up toward positive infinity. For
        // example, -0.5 becomes 0.
        return (int)Math.Floor(f + 0.5f);
    }
}
