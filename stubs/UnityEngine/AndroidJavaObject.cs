// Stand-in for the Unity engine's Java bridge (UnityEngine.AndroidJavaObject): there is no Java VM
// here, so a call does nothing.
namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
    }
}
