// Stand-in for the Unity engine (UnityEngine): the Android Java bridge. This desktop stand-in has no Java VM and
// no device: each call is logged and gives the default of its type; a static object field gives a handle.
namespace UnityEngine
{
	public class AndroidJavaObject : System.IDisposable
	{
		protected readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("[AndroidJavaObject] no Java VM: " + className + "." + methodName + " not called");
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Debug.Log("[AndroidJavaObject] no Java VM: " + className + "." + fieldName + " not read");
			if (typeof(FieldType) == typeof(AndroidJavaObject))
				return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName);
			return default(FieldType);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
