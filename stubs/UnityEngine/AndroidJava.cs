// Stand-in of the engine's Java bridge on an Android device: not a device. It is a device on which
// no other app is installed, and answers just the calls the game makes to look for one: the player
// class's static currentActivity, the activity's getPackageManager, and the package manager's
// getLaunchIntentForPackage, which answers null.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "getPackageManager") return (T)(object)new AndroidJavaObject("android.content.pm.PackageManager");
            if (methodName == "getLaunchIntentForPackage") return default(T);
            throw new UnityException("Not answered by the Java bridge's stand-in: " + className + "." + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
            throw new UnityException("Not answered by the Java bridge's stand-in: " + fieldName);
        }
    }
}
