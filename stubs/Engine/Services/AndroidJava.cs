// Stands in for Unity's Java bridge (AndroidJavaClass/Object) on a stand-in device: the current activity, its
// versionCode (env STANDIN_VERSION_CODE, default 42) and its launch intent (extras of the opening notification).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static AndroidJavaObject mIntent;
        static int mIntentSerial = -1;

        string mKind;
        Dictionary<string, object> mExtras;

        internal AndroidJavaObject(string kind, Dictionary<string, object> extras = null) { mKind = kind; mExtras = extras; }

        // The same intent until EngineHost sets another launch.
        static AndroidJavaObject Intent()
        {
            if (mIntent == null || mIntentSerial != EngineHost.LaunchSerial)
            {
                mIntentSerial = EngineHost.LaunchSerial;
                var extras = new Dictionary<string, object>();
                if (EngineHost.LaunchNotificationId != -1)
                {
                    extras["NotificationId"] = EngineHost.LaunchNotificationId;
                    extras["title"] = EngineHost.LaunchNotificationTitle;
                }
                mIntent = new AndroidJavaObject("Intent", extras);
            }
            return mIntent;
        }

        public override string ToString() { return mKind; }

        // No Java reference is held on the stand-in device, so there is nothing to release.
        public void Dispose() { }

        public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }

        public T Get<T>(string fieldName)
        {
            object v;
            if (fieldName == "currentActivity")
                v = new AndroidJavaObject("Activity");
            else if (mKind == "PackageInfo" && fieldName == "versionCode")
                v = int.Parse(Environment.GetEnvironmentVariable("STANDIN_VERSION_CODE") ?? "42");
            else
                throw new InvalidOperationException("[Android] no field " + mKind + "." + fieldName);
            Debug.Log("[Android] " + mKind + "." + fieldName + " = " + v);
            return (T)v;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object v, extra = null;
            bool has = mExtras != null && args.Length > 0 && mExtras.TryGetValue((string)args[0], out extra);
            switch (mKind + "." + methodName)
            {
                case "Activity.getPackageManager": v = new AndroidJavaObject("PackageManager"); break;
                // The package name and flags are ignored, so any package answers with this app's
                // info.
                case "PackageManager.getPackageInfo": v = new AndroidJavaObject("PackageInfo"); break;
                case "Activity.getIntent": v = Intent(); break;
                case "Intent.getExtras": v = mExtras.Count == 0 ? null : new AndroidJavaObject("Bundle", mExtras); break;
                case "Bundle.toString": v = "Bundle[{" + string.Join(", ", mExtras.Select(kv => kv.Key + "=" + kv.Value)) + "}]"; break;
                case "Intent.getDataString": v = null; break;
                case "Intent.getIntExtra": v = has && extra is int ? extra : args[1]; break;
                case "Intent.getStringExtra": v = has ? extra as string : null; break;
                case "Intent.putExtra": mExtras[(string)args[0]] = args[1]; v = this; break;
                // An unknown method throws InvalidOperationException, where Unity throws
                // AndroidJavaException.
                default: throw new InvalidOperationException("[Android] no method " + mKind + "." + methodName);
            }
            Debug.Log("[Android] " + mKind + "." + methodName + "(" + string.Join(", ", args) + ") = " + (v ?? "null"));
            return (T)v;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
