// Stand-in of Unity's Java bridge (not Unity's code): each call goes to the plain stand-in of the phone, AndroidDevice.Phone.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { AndroidDevice.Phone.Call(className, methodName, args); }

        public T Call<T>(string methodName, params object[] args)
        {
            var result = AndroidDevice.Phone.Call(className, methodName, args);
            return result == null ? default(T) : (T)result;
        }

        /// <summary>The INSTANCE of a Java singleton: the class itself here.</summary>
        public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(className); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
