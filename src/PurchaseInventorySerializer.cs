/*
 * Serializes PurchaseInventory with protobuf-net as a message with two repeated map-entry fields.
 * Field 1 holds string-to-string pairs and field 2 holds string-to-int pairs, each written as a
 * length-prefixed sub-message with the key as field 1 and the value as field 2. Serialize and
 * Deserialize act only on key 0, which GetKeyImpl gives as PurchaseInventory's index in
 * knownTypes. Unrecognised fields are kept as extension data on read and written back at the end
 * of Write.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtobufPurchaseInventory;

public sealed class PurchaseInventorySerializer : TypeModel
{
	private static void Write(PurchaseInventory obj, ProtoWriter writer)
	{
		// Only the exact type is written; a subclass makes ThrowUnexpectedSubtype fail the write.
		if (obj.GetType() != typeof(PurchaseInventory))
		{
			ThrowUnexpectedSubtype(typeof(PurchaseInventory), obj.GetType());
		}
		Dictionary<string, string> stringValues = obj.stringValues;
		if (stringValues != null)
		{
			foreach (KeyValuePair<string, string> entry in stringValues)
			{
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(null, writer);
				string key = entry.Key;
				// Null or empty keys and values are left out of the entry; Read starts each entry
				// with "" for both, so these come back as "".
				if (key != null && key != "")
				{
					ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
					ProtoWriter.WriteString(key, writer);
				}
				string value = entry.Value;
				if (value != null && value != "")
				{
					ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
					ProtoWriter.WriteString(value, writer);
				}
				ProtoWriter.EndSubItem(token, writer);
			}
		}
		Dictionary<string, int> intValues = obj.intValues;
		if (intValues != null)
		{
			foreach (KeyValuePair<string, int> entry in intValues)
			{
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(null, writer);
				string key = entry.Key;
				if (key != null && key != "")
				{
					ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
					ProtoWriter.WriteString(key, writer);
				}
				int value = entry.Value;
				// A zero value is omitted; Read's default of 0 restores it.
				if (value != 0)
				{
					ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
					ProtoWriter.WriteInt32(value, writer);
				}
				ProtoWriter.EndSubItem(token, writer);
			}
		}
		// Unknown fields captured by Read are appended after the known fields.
		ProtoWriter.AppendExtensionData(obj, writer);
	}

	private static PurchaseInventory Read(PurchaseInventory obj, ProtoReader reader)
	{
		int fieldNumber;
		// ReadFieldHeader returns 0 at the end of the message, which ends the loop.
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			if (fieldNumber != 1)
			{
				if (fieldNumber != 2)
				{
					// Any field other than 1 or 2 is stored as extension data, so an instance must
					// exist to hold it.
					if (obj == null)
					{
						PurchaseInventory purchaseInventory = new PurchaseInventory();
						// NoteObject registers the new instance with the reader before it is
						// filled.
						ProtoReader.NoteObject(purchaseInventory, reader);
						obj = purchaseInventory;
					}
					reader.AppendExtensionData(obj);
				}
				else
				{
					if (obj == null)
					{
						PurchaseInventory purchaseInventory = new PurchaseInventory();
						ProtoReader.NoteObject(purchaseInventory, reader);
						obj = purchaseInventory;
					}
					Dictionary<string, int> intValues = obj.intValues ?? new Dictionary<string, int>();
					// Consecutive field-2 entries are read here; TryReadFieldHeader(2) consumes
					// the next header only when it is field 2, otherwise leaving it for the outer
					// loop.
					do
					{
						string key = "";
						int value = 0;
						SubItemToken token = ProtoReader.StartSubItem(reader);
						int entryFieldNumber;
						while ((entryFieldNumber = reader.ReadFieldHeader()) > 0)
						{
							if (entryFieldNumber != 1)
							{
								if (entryFieldNumber != 2)
								{
									reader.SkipField();
								}
								else
								{
									value = reader.ReadInt32();
								}
							}
							else
							{
								key = reader.ReadString();
							}
						}
						ProtoReader.EndSubItem(token, reader);
						// Indexer assignment means a repeated key keeps its last value, e.g.
						// ("gems",5) then ("gems",7) leaves 7.
						intValues[key] = value;
					}
					while (reader.TryReadFieldHeader(2));
				}
			}
			else
			{
				if (obj == null)
				{
					PurchaseInventory purchaseInventory = new PurchaseInventory();
					ProtoReader.NoteObject(purchaseInventory, reader);
					obj = purchaseInventory;
				}
				Dictionary<string, string> stringValues = obj.stringValues ?? new Dictionary<string, string>();
				do
				{
					string key = "";
					string value = "";
					SubItemToken token = ProtoReader.StartSubItem(reader);
					int entryFieldNumber;
					while ((entryFieldNumber = reader.ReadFieldHeader()) > 0)
					{
						if (entryFieldNumber != 1)
						{
							if (entryFieldNumber != 2)
							{
								reader.SkipField();
							}
							else
							{
								value = reader.ReadString();
							}
						}
						else
						{
							key = reader.ReadString();
						}
					}
					ProtoReader.EndSubItem(token, reader);
					stringValues[key] = value;
				}
				while (reader.TryReadFieldHeader(1));
			}
		}
		// An empty message still yields a new, empty PurchaseInventory rather than null.
		if (obj == null)
		{
			PurchaseInventory purchaseInventory = new PurchaseInventory();
			ProtoReader.NoteObject(purchaseInventory, reader);
			obj = purchaseInventory;
		}
		return obj;
	}

	protected override int GetKeyImpl(Type type)
	{
		// A type not in knownTypes gives -1, so Serialize and Deserialize ignore it.
		return Array.IndexOf<Type>(PurchaseInventorySerializer.knownTypes, type);
	}

	protected override bool SerializeDateTimeKind()
	{
		return false;
	}

	protected override void Serialize(int key, object value, ProtoWriter writer)
	{
		// Only key 0 is handled; other keys write nothing.
		if (key != 0)
		{
			return;
		}
		PurchaseInventorySerializer.Write((PurchaseInventory)value, writer);
	}

	protected override object Deserialize(int key, object value, ProtoReader source)
	{
		if (key != 0)
		{
			// Non-zero keys return null without reading.
			return null;
		}
		return PurchaseInventorySerializer.Read((PurchaseInventory)value, source);
	}

	public PurchaseInventorySerializer()
	{
	}

	/// <summary>
	/// Array order defines the keys, so PurchaseInventory is key 0.
	/// </summary>
	private static readonly Type[] knownTypes = new Type[]
	{
		typeof(PurchaseInventory)
	};
}
