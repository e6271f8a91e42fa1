using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using System.IO;
	
[Serializable]
public class Generator : MonoBehaviour
{
	private static readonly RandomNumberGenerator random = new RNGCryptoServiceProvider();
	private int generationCount;
	private UnityScript.Lang.Array strings;
	private char[] chars;
	public Generator()
	{
		generationCount = 10000;
		chars = new char[32]
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F',
			'G',
			'H',
			'J',
			'K',
			'L',
			'M',
			'N',
			'P',
			'Q',
			'R',
			'S',
			'T',
			'V',
			'W',
			'X',
			'Y'
		};
	}
	
	/// <summary>
	/// Reads four random bytes as a uint; 2^32 is a multiple of the 32-symbol table, so the modulo
	/// picks each symbol equally often.
	/// </summary>
	private char RandomChar()
	{
		byte[] buffer = new byte[4];
		random.GetBytes(buffer);
		uint value = BitConverter.ToUInt32(buffer, 0);
		return chars[value % (uint)chars.Length];
	}
	
	public virtual IEnumerator Start()
	{
		strings = new UnityScript.Lang.Array();
		string serial = null;
		string normalPath1 = "ball3d_serials_normal_1.txt";
		string normalPath2 = "ball3d_serials_normal_2.txt";
		string sha1Path1 = "ball3d_serials_sha1_1.txt";
		string sha1Path2 = "ball3d_serials_sha1_2.txt";
		// File.CreateText overwrites any file of the same name in the current working directory.
		StreamWriter normalWriter1 = File.CreateText(normalPath1);
		StreamWriter normalWriter2 = File.CreateText(normalPath2);
		StreamWriter sha1Writer1 = File.CreateText(sha1Path1);
		StreamWriter sha1Writer2 = File.CreateText(sha1Path2);
		for (int i = 0; i < generationCount; i++)
		{
			do
			{
				serial = string.Empty + RandomChar() + RandomChar() + RandomChar() + RandomChar();
				serial += "-" + RandomChar() + RandomChar() + RandomChar() + RandomChar();
				serial += "-" + RandomChar() + RandomChar() + RandomChar() + RandomChar();
				serial += "-" + RandomChar() + RandomChar() + RandomChar() + RandomChar();
			}
			while (IsOnTheList(serial));
			strings.Add(serial);
			// With 10000 serials the split point is 5000: indices 0 to 4999 go to the first pair
			// of files, 5000 onward to the second.
			if (!(i >= generationCount * 0.5f))
			{
				normalWriter1.WriteLine(strings[i]);
				sha1Writer1.WriteLine(StaticVariables.Sha1Sum((string)RuntimeServices.Coerce(strings[i], typeof(string))));
			}
			else
			{
				normalWriter2.WriteLine(strings[i]);
				sha1Writer2.WriteLine(StaticVariables.Sha1Sum((string)RuntimeServices.Coerce(strings[i], typeof(string))));
			}
			// Yields one frame after every thousandth serial, including the first, so the game
			// loop keeps running and progress logs read 0% to 90%.
			if (i % 1000 == 0)
			{
				Debug.Log("Progress: " + (i / (generationCount * 1f) * 100f) + "%");
				yield return null;
			}
		}
		normalWriter1.Close();
		normalWriter2.Close();
		sha1Writer1.Close();
		sha1Writer2.Close();
		Debug.Log("DONE, count: " + generationCount);
	}
	
	public virtual bool IsOnTheList(string str)
	{
		// Linear scan over every serial stored so far.
		for (int i = 0; i < strings.length; i++)
		{
			if (RuntimeServices.EqualityOperator(strings[i], str))
			{
				return true;
			}
		}
		return false;
	}
	
	public virtual void Main()
	{
	}
}
