/*
 * Reads the installed app's versionName on Android through Unity's JNI bridge. GetPackageInfo
 * walks from the current activity to the PackageManager, and GetAppVersionName_Android reads one
 * field from the result. These calls only work in an Android player.
 */
using UnityEngine;

namespace Game.System
{
    public static class AndroidVersion
    {
        public static string GetAppVersionName_Android()
        {
            AndroidJavaObject packageInfo = GetPackageInfo();
            string versionName = packageInfo.Get<string>("versionName");
            return versionName;
        }

        public static AndroidJavaObject GetPackageInfo()
        {
            // UnityPlayer exposes the running activity as the static field currentActivity, and
            // the application context is taken from it.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");

            string packageName = context.Call<string>("getPackageName");
            // The flags argument comes from PackageManager's own GET_ACTIVITIES constant.
            AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, packageManager.GetStatic<int>("GET_ACTIVITIES"));
            return packageInfo;
        }
    }
}
