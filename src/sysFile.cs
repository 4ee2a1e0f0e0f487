using UnityEngine;

//==============================
//	リソースファイル読み込み
//==============================
public static class sysFile
{
	/// <summary>
	/// Reads the TextAsset name from Resources; callers pass names already localised ("emstr_").
	/// A missing file gives null and size 0.
	/// </summary>
	public static byte[] fread_buff(string name, out int size, bool japan)
	{
		TextAsset ta = Resources.Load(name) as TextAsset;
		if(ta == null) {
			size = 0;
			return null;
		}
		byte[] buff = ta.bytes;
		size = buff.Length;
		return buff;
	}
}
