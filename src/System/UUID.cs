/*
 * Makes an identifier string: the letter "A" followed by a fresh random GUID with its hyphens
 * removed, 33 characters in all.
 */
using UnityEngine;

namespace Game.System
{
	public class UUID : MonoBehaviour
	{
	    // UUIDを生成する
	    //.NET Framework拡張機能 Guid.NewGuid()メソッドを使用する。
	    // return：生成されたUUID
	    public static string Generate()
	    {
			// prefixとして、A : android を先頭に付ける。
	        string prefix = "A";
	        global::System.Guid guid = global::System.Guid.NewGuid();
	        // Guid.ToString() gives 36 characters in 8-4-4-4-12 form. Dropping the four hyphens
	        // leaves 32 hex digits.
	        string uuid = prefix + guid.ToString().Replace("-", string.Empty);
	        return uuid;
	    }
	}
}
