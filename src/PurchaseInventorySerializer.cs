using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtobufPurchaseInventory;

public sealed class PurchaseInventorySerializer : TypeModel
{
	private static void Write(PurchaseInventory obj, ProtoWriter writer)
	{
		if (obj.GetType() != typeof(PurchaseInventory))
		{
			ThrowUnexpectedSubtype(typeof(PurchaseInventory), obj.GetType());
		}
		Dictionary<string, string> stringValues = obj.stringValues;
		if (stringValues != null)
		{
			foreach (KeyValuePair<string, string> keyValuePair in stringValues)
			{
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				SubItemToken token = ProtoWriter.StartSubItem(null, writer);
				string key = keyValuePair.Key;
				if (key != null && key != "")
				{
					ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
					ProtoWriter.WriteString(key, writer);
				}
				string value = keyValuePair.Value;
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
			foreach (KeyValuePair<string, int> keyValuePair2 in intValues)
			{
				ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
				SubItemToken token2 = ProtoWriter.StartSubItem(null, writer);
				string key2 = keyValuePair2.Key;
				if (key2 != null && key2 != "")
				{
					ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
					ProtoWriter.WriteString(key2, writer);
				}
				int value2 = keyValuePair2.Value;
				if (value2 != 0)
				{
					ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
					ProtoWriter.WriteInt32(value2, writer);
				}
				ProtoWriter.EndSubItem(token2, writer);
			}
		}
		ProtoWriter.AppendExtensionData(obj, writer);
	}

	private static PurchaseInventory Read(PurchaseInventory obj, ProtoReader reader)
	{
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				if (num != 2)
				{
					if (obj == null)
					{
						PurchaseInventory purchaseInventory = new PurchaseInventory();
						ProtoReader.NoteObject(purchaseInventory, reader);
						obj = purchaseInventory;
					}
					reader.AppendExtensionData(obj);
				}
				else
				{
					if (obj == null)
					{
						PurchaseInventory purchaseInventory2 = new PurchaseInventory();
						ProtoReader.NoteObject(purchaseInventory2, reader);
						obj = purchaseInventory2;
					}
					Dictionary<string, int> dictionary = obj.intValues ?? new Dictionary<string, int>();
					do
					{
						string key = "";
						int num2 = 0;
						SubItemToken token = ProtoReader.StartSubItem(reader);
						int num3;
						while ((num3 = reader.ReadFieldHeader()) > 0)
						{
							if (num3 != 1)
							{
								if (num3 != 2)
								{
									reader.SkipField();
								}
								else
								{
									num2 = reader.ReadInt32();
								}
							}
							else
							{
								key = reader.ReadString();
							}
						}
						ProtoReader.EndSubItem(token, reader);
						dictionary[key] = num2;
					}
					while (reader.TryReadFieldHeader(2));
				}
			}
			else
			{
				if (obj == null)
				{
					PurchaseInventory purchaseInventory3 = new PurchaseInventory();
					ProtoReader.NoteObject(purchaseInventory3, reader);
					obj = purchaseInventory3;
				}
				Dictionary<string, string> dictionary2 = obj.stringValues ?? new Dictionary<string, string>();
				do
				{
					string key2 = "";
					string text = "";
					SubItemToken token2 = ProtoReader.StartSubItem(reader);
					int num4;
					while ((num4 = reader.ReadFieldHeader()) > 0)
					{
						if (num4 != 1)
						{
							if (num4 != 2)
							{
								reader.SkipField();
							}
							else
							{
								text = reader.ReadString();
							}
						}
						else
						{
							key2 = reader.ReadString();
						}
					}
					ProtoReader.EndSubItem(token2, reader);
					dictionary2[key2] = text;
				}
				while (reader.TryReadFieldHeader(1));
			}
		}
		if (obj == null)
		{
			PurchaseInventory purchaseInventory4 = new PurchaseInventory();
			ProtoReader.NoteObject(purchaseInventory4, reader);
			obj = purchaseInventory4;
		}
		return obj;
	}

	protected override int GetKeyImpl(Type type)
	{
		return Array.IndexOf<Type>(PurchaseInventorySerializer.knownTypes, type);
	}

	protected override bool SerializeDateTimeKind()
	{
		return false;
	}

	protected override void Serialize(int key, object value, ProtoWriter writer)
	{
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
			return null;
		}
		return PurchaseInventorySerializer.Read((PurchaseInventory)value, source);
	}

	public PurchaseInventorySerializer()
	{
	}

	private static readonly Type[] knownTypes = new Type[]
	{
		typeof(PurchaseInventory)
	};
}
