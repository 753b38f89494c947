/*
 * Stores local notifications requested by id and schedules them each time the app loses focus.
 * When focus returns it clears them and reads the launching Android intent. The static
 * RequestNotification and CancelNotification work through the instance set in Start and do nothing
 * before it. Scheduling takes today's desired hour, shifts it by type relative to the global reset
 * time, and drops times outside hours 8 through 21 or daily-challenge times under an hour away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour {
	void Start() {
		Debug.Log("NotificationManager.Start");
		mInstance = this;
		DontDestroyOnLoad(gameObject); // persist across all scenes
	}

	void Update() {
	}

	public struct NotificationDef {
		public string mTitle;
		public string mMessage;
		/// <summary>
		/// Hour of day; DateTime's constructor throws for values outside 0–23.
		/// </summary>
		public int mDesiredHour;
		public NotificationID mId;

		public NotificationDef(NotificationID id, int hour, string title, string message) {
			mId = id;
			mDesiredHour = hour;
			mTitle = title;
			mMessage = message;
		}
	}

	public enum NotificationID {
		NEXTDAY_REMINDER,
		DAILY_CHALLENGE,
		TEST
	}

	// scheduled notications
	Dictionary<NotificationID, NotificationDef> mNotifications = new Dictionary<NotificationID, NotificationDef>();
	static NotificationManager mInstance;

	void OnApplicationFocus(bool focus) {
		if (focus) {
			Debug.Log("OnApplicationFocus: Checking intent.");
			LocalNotification.ClearNotifications();
			CheckIntent();
		}
		else {
			ScheduleNotifications();
		}
	}

	public void ScheduleNotifications() {
		foreach (var entry in mNotifications.Values) {
			var skip = false;
			var now = DateTime.Now;
			var newTime = new DateTime(now.Year, now.Month, now.Day, entry.mDesiredHour, 0, 0);
			// Hours from today's slot until the global reset.
			var timeToResetHours = (GameState.Instance().m_GlobalResetTime - newTime).TotalHours;
		
			switch (entry.mId) {
			case NotificationID.NEXTDAY_REMINDER:
				newTime = newTime.AddDays(1);
				// Tomorrow at the same hour, moved three hours earlier when reset is under two
				// hours after today's slot, e.g. hour 20 becomes 17:00 next day.
				if (timeToResetHours < 2) {
					newTime = newTime.AddHours(-3);
				}
				break;
			case NotificationID.DAILY_CHALLENGE:
				// Close to reset, the reminder moves to two hours before the reset time.
				if (timeToResetHours < 2) {
					newTime = GameState.Instance().m_GlobalResetTime;
					newTime = newTime.AddHours(-2);
				}
				// skip if less than an hour away
				if ((newTime - now).TotalMinutes < 60.0) {
					skip = true;
				}
				break;
			}
			// Applies to every type, including TEST.
			if ((newTime.Hour > 21) || (newTime.Hour < 8)) {
				skip = true;
			}

			if (!skip) {
				var delta = newTime - DateTime.Now;
				LocalNotification.SendNotification((int)entry.mId, delta, entry.mTitle, entry.mMessage, new Color(16f / 255f, 44f / 255f, 93f / 255f), false, false, true, "", null, "default");
			}
		}
	}

	public static void CancelNotification(NotificationID id) {
		if (null != mInstance) {
			mInstance.mNotifications.Remove(id);
		}
	}

	public static void RequestNotification(NotificationID id, int hour, string title, string message) {
		if (null != mInstance) {
			// Dictionary.Add throws on a duplicate id, so cancel first to replace an entry.
			mInstance.mNotifications.Add(id, new NotificationDef(id, hour, title, message));
		}
	}

	private void CheckIntent() {
		AndroidJavaClass thisClassUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject thisUnityPlayerActivity = thisClassUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject intent = thisUnityPlayerActivity.Call<AndroidJavaObject>("getIntent");
		AndroidJavaObject bundle = intent.Call<AndroidJavaObject>("getExtras");
		if (null != bundle) {
			string bundle_string = bundle.Call<string>("toString");
		}
		string dataString = intent.Call<string>("getDataString");
		int nid = intent.Call<int>("getIntExtra", "NotificationId", -1);
		// -1 is the default, meaning no notification id came with the launch.
		if (nid != -1) {
			// Avoid handling the same intent twice
			int consumed = intent.Call<int>("getIntExtra", "Consumed", 0);
			if (consumed == 0) {
				// Marking the intent stops later focus events from re-sending the click analytics.
				intent.Call<AndroidJavaObject>("putExtra", "Consumed", 1);
				string notificationTitle = intent.Call<string>("getStringExtra", "title");
				var notificationid = (NotificationID) nid;
				CylelinAnalytics.SendNotificationClick(notificationid.ToString());
				Debug.Log("Notification Intent: " + notificationid.ToString() + " " + notificationTitle);
			}
			else {
				Debug.Log("Notification skipped because it was already consumed. ");
			}
		}
		else {
			Debug.Log("INTENT: None specified");
		}
		if (null != bundle) {
			bundle.Dispose();
		}
		intent.Dispose();
		thisUnityPlayerActivity.Dispose();
		thisClassUnityPlayer.Dispose();
	}
}
