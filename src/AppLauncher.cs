/*
 * Opens a page inside a native Android app by sending a view intent for an app-specific URI, and
 * opens a web address instead when that fails. The three wrappers only build the URI and the
 * fallback address for one service each.
 */
using UnityEngine;
using System;

public static class AppLauncher {
	public static void Launch(string bundleID, string pageURL, string failURL){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
				using (AndroidJavaObject packageMag = activity.Call <AndroidJavaObject> ("getPackageManager")) {
					// Any exception from here on makes the call open failURL through
					// Application.OpenURL instead, for example when no installed app handles the
					// view intent.
					try {
						using (AndroidJavaObject launch = packageMag.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID)) {
							using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent")) {
								using(AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri")) {
									using(AndroidJavaObject url = uri.CallStatic<AndroidJavaObject>("parse", pageURL)) {
										// The intent names no package, so Android picks whichever
										// app handles the parsed URI.
										intent.Call<AndroidJavaObject>("setAction", intent.GetStatic<string>("ACTION_VIEW"));
										intent.Call<AndroidJavaObject>("setData", url);
										activity.Call("startActivity", intent);
									}
								}
							}
						}
					} catch (Exception) {
						Application.OpenURL(failURL);
					}
				}
			}
		}
	}

	public static void LaunchFacebook(string facebookURL){
		string pageURL = "fb://facewebmodal/f?href=" + facebookURL;
		Launch("com.facebook.katana", pageURL, facebookURL);
	}

	public static void LaunchGooglePlay(string packageName){
		string pageURL = "market://details?id=" + packageName;
		string failURL = "http://play.google.com/store/apps/details?id=" + packageName;
		Launch("com.android.vending", pageURL, failURL);
	}

	public static void LaunchWeibo(string weiboURL){
		string pageURL = "sinaweibo://userinfo?uid=" + weiboURL;
		string failURL = "http://weibo.com/" + weiboURL;
		Launch("com.sina.weibo", pageURL, failURL);
	}
}
