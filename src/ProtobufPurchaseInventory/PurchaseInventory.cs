/*
 * Serializes string-to-string and string-to-int maps as protobuf fields 1 and 2, and keeps any
 * unrecognized fields in an extension object so they survive a read-and-write round trip.
 */
using System.Collections.Generic;

namespace ProtobufPurchaseInventory;

[ProtoBuf.ProtoContract]
public class PurchaseInventory : ProtoBuf.IExtensible
{
    [ProtoBuf.ProtoMap]
    [ProtoBuf.ProtoMember(1)]
    public Dictionary<string, string> stringValues { get; } = new Dictionary<string, string>();


    [ProtoBuf.ProtoMap]
    [ProtoBuf.ProtoMember(2)]
    public Dictionary<string, int> intValues { get; } = new Dictionary<string, int>();

    #region IExtensible
    /// <summary>
    /// Starts null and is created only when GetExtensionObject is called with createIfMissing true.
    /// </summary>
    private ProtoBuf.IExtension __pbn__extensionData;
    ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    #endregion
}
