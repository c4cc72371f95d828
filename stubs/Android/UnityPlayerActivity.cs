// Stand-in of the game's Android activity (ads, achievements, leaderboard and in-app billing): these
// services are not rebuilt. It prints each call; a purchase always answers unpaid, unless a test's
// own call (internal, seen by the test assembly alone) lets the next one through.
using System;
using UnityEngine;

namespace com.unity3d.player
{
	static class UnityPlayerActivity
	{
		internal static bool payNextPurchase;

		internal static void ToNative(string command, string value)
		{
			Console.WriteLine("[android] " + command + " " + value);
			if (command != "BILLING") return;
			string answer = payNextPurchase ? "BILLING|" + value : "BILLING|error";
			payNextPurchase = false;
			EngineHost.Later(() =>
			{
				GameObject manager = GameObject.Find("GameManager");
				if (manager) manager.SendMessage("FromNative", answer, SendMessageOptions.DontRequireReceiver);
			});
		}
	}
}
