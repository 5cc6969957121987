// Plain stand-in for the game's extensible enums: a value is equal to another of the same type and
// name; registering adds the name to the type's list, unregistering takes it out again.
using System.Collections.Generic;

public class ExtEnumType
{
    public List<string> entries = new List<string>();
}

public class ExtEnum<T> where T : ExtEnum<T>
{
    public static ExtEnumType values = new ExtEnumType();
    public readonly string value;
    public int index;

    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
        if (register && !values.entries.Contains(value)) values.entries.Add(value);
        index = values.entries.IndexOf(value);
    }

    public void Unregister()
    {
        values.entries.Remove(value);
        index = -1;
    }

    public override string ToString() => value;
    public override bool Equals(object obj) => obj != null && obj.GetType() == GetType() && ((ExtEnum<T>)obj).value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}
