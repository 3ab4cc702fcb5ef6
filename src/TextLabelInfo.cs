/*
 * Collects text lines in String and their widths in Length at matching indexes, then totals the
 * characters and reports the widest width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class TextLabelInfo
{
	public List<string> String = new List<string> ();
	public List<float>  Length = new List<float> ();

	public int TotalCount 
	{
		get 
		{
			return String.Sum (s => s.Length);
		}
	}

	public float MaxLength
	{
		get
		{
			// Linq Max throws on an empty list, so at least one Append must come before this is
			// read.
			return Length.Max (s => s);
		}
	}

	public void Append(string str, float length)
	{
		String.Add (str);
		Length.Add (length);
	}
}
