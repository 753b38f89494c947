/*
 * Holds one PurchaseInventory in a static field. GetInt and SetInt read and change its int map in
 * memory, and mChanged records that there are unsaved changes. Load replaces the inventory from
 * the file, or with an empty one when no file exists. Save rewrites the whole file and clears the
 * flag, and SaveIfChanged, which SaveGame.Save calls, writes only when something changed.
 */
using UnityEngine;
using System.IO;
using ProtobufPurchaseInventory;

// Purchases, tris and lives kept in a protobuf file under persistentDataPath (PurchaseInventory through PurchaseInventorySerializer).
public class PurchaseInventorySave
{
    private const string FILE_NAME = "purchase_inventory.bin";
    private static PurchaseInventory mInventory = new PurchaseInventory();
    private static bool mChanged;

    private static string FilePath()
    {
        return Application.persistentDataPath + "/" + FILE_NAME;
    }

    public static int GetInt(string key, int def)
    {
        int v;
        return mInventory.intValues.TryGetValue(key, out v) ? v : def;
    }

    // Without saveNow the value is written with the next save of this or of SaveGame.
    public static void SetInt(string key, int v, bool saveNow = false)
    {
        mInventory.intValues[key] = v;
        mChanged = true;
        if (saveNow)
        {
            Save();
        }
    }

    public static void Load()
    {
        // The flag is cleared before reading because the inventory is replaced, so any unsaved
        // changes are discarded.
        mChanged = false;
        if (!File.Exists(FilePath()))
        {
            mInventory = new PurchaseInventory();
            return;
        }
        using (var stream = File.OpenRead(FilePath()))
        {
            // If deserializing throws, mInventory keeps its previous value, but mChanged has
            // already been cleared.
            mInventory = (PurchaseInventory)new PurchaseInventorySerializer().Deserialize(stream, null, typeof(PurchaseInventory));
        }
    }

    internal static void SaveIfChanged()
    {
        if (mChanged)
        {
            Save();
        }
    }

    private static void Save()
    {
        using (var stream = File.Create(FilePath()))
        {
            new PurchaseInventorySerializer().Serialize(stream, mInventory);
        }
        mChanged = false;
    }
}
