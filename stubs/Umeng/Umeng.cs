// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): each call is accepted and written as
// one log line; nothing is sent.
using UnityEngine;

namespace Umeng
{
	public class Analytics
	{
		public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
		{
			Debug.Log("Umeng StartWithAppKeyAndChannelId " + appKey + " " + channelId);
		}

		public static void SetLogEnabled(bool value)
		{
			Debug.Log("Umeng SetLogEnabled " + value);
		}
	}

	public class GA : Analytics
	{
		/// <summary>Only reached through int casts.</summary>
		public enum PaySource
		{
		}

		/// <summary>Only reached through int casts.</summary>
		public enum BonusSource
		{
		}

		public static void ProfileSignIn(string userId, string provider)
		{
			Debug.Log("Umeng GA.ProfileSignIn " + userId + " " + provider);
		}

		public static void ProfileSignOff()
		{
			Debug.Log("Umeng GA.ProfileSignOff");
		}

		public static void SetUserLevel(int level)
		{
			Debug.Log("Umeng GA.SetUserLevel " + level);
		}

		public static void StartLevel(string level)
		{
			Debug.Log("Umeng GA.StartLevel " + level);
		}

		public static void FinishLevel(string level)
		{
			Debug.Log("Umeng GA.FinishLevel " + level);
		}

		public static void FailLevel(string level)
		{
			Debug.Log("Umeng GA.FailLevel " + level);
		}

		public static void Pay(double cash, int source, double coin)
		{
			Debug.Log("Umeng GA.Pay " + cash + " " + source + " " + coin);
		}

		public static void Pay(double cash, PaySource source, string item, int amount, double price)
		{
			Debug.Log("Umeng GA.Pay " + cash + " " + (int)source + " " + item + " " + amount + " " + price);
		}

		public static void Buy(string item, int amount, double price)
		{
			Debug.Log("Umeng GA.Buy " + item + " " + amount + " " + price);
		}

		public static void Use(string item, int amount, double price)
		{
			Debug.Log("Umeng GA.Use " + item + " " + amount + " " + price);
		}

		public static void Bonus(double coin, BonusSource source)
		{
			Debug.Log("Umeng GA.Bonus " + coin + " " + (int)source);
		}

		public static void Bonus(string item, int amount, double price, BonusSource source)
		{
			Debug.Log("Umeng GA.Bonus " + item + " " + amount + " " + price + " " + (int)source);
		}
	}
}
