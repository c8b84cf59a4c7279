// Stand-in for the Android Java bridge: off Android there is no Java class to read, so statics answer their default.
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className) { }

		public T GetStatic<T>(string fieldName) { return default(T); }
	}
}
