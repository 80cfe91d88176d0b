// Stand-in for UnityEngine.TextAsset: the text or bytes of a file under a Resources folder.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] bytes_ = new byte[0];

		public TextAsset() { }
		internal TextAsset(string name, byte[] bytes) { name_ = name; bytes_ = bytes; }

		public byte[] bytes { get { return bytes_; } }
		public string text
		{
			get
			{
				int skip = bytes_.Length >= 3 && bytes_[0] == 0xEF && bytes_[1] == 0xBB && bytes_[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(bytes_, skip, bytes_.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}
}
