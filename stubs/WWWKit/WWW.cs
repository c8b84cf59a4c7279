// Stand-in for UnityEngine.WWW: the finished answer of a request (text, or error when it failed).
namespace UnityEngine
{
	public class WWW
	{
		public string text { get; private set; }
		public string error { get; private set; }

		internal WWW(string text, string error)
		{
			this.text = text;
			this.error = error;
		}
	}
}
