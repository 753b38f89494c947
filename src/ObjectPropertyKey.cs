using System.Runtime.CompilerServices;

/// <summary>
/// Key of an editor text buffer: the owning object (by reference) and the property name.
/// </summary>
public class ObjectPropertyKey
{
    readonly object m_Object;
    readonly string m_PropertyName;

    public ObjectPropertyKey(object obj, string propertyName)
    {
        m_Object = obj;
        m_PropertyName = propertyName;
    }

    public override bool Equals(object other)
    {
        ObjectPropertyKey k = other as ObjectPropertyKey;
        return k != null && ReferenceEquals(k.m_Object, m_Object) && k.m_PropertyName == m_PropertyName;
    }

    public override int GetHashCode()
    {
        return RuntimeHelpers.GetHashCode(m_Object) * 31 + (m_PropertyName == null ? 0 : m_PropertyName.GetHashCode());
    }
}
