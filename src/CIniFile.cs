/*
 * Reads and writes one INI file through the Windows private-profile API. Each instance method
 * wraps one kernel call and adds the stored path. Writes go straight to WritePrivateProfileString
 * or WritePrivateProfileSection and return the raw result. String reads share GetValues, which
 * grows its buffer until the text fits and splits it on NUL characters. GetKeys and GetSections
 * reuse GetValues with a null key, or a null key and section, to get the NUL-separated name lists
 * the API returns in those cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

//
//Класс для работы с INI файлами
//
internal class CIniFile : IDisposable
{
	#region Поля

	// Путь к INI файлу
	private string path;

	//
	//KERNEL API
	//


	[DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
	private static extern uint GetPrivateProfileStringW(string lpAppName, string lpKeyName, string lpDefault, string lpReturnedString, uint nSize, string lpFileName);

	[DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileSection", CharSet = CharSet.Unicode)]
	private static extern uint GetPrivateProfileSectionW(string lpAppName, string lpReturnedString, uint nSize, string lpFileName);

	[DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileSectionNames", CharSet = CharSet.Unicode)]
	private static extern uint GetPrivateProfileSectionNamesW(string lpReturnedString, uint nSize, string lpFileName);

	[DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileInt", CharSet = CharSet.Unicode)]
	private static extern uint GetPrivateProfileIntW(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

	[DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileSection", CharSet = CharSet.Unicode)]
	private static extern uint WritePrivateProfileSectionW(string lpAppName, string lpString, string lpFileName);

	[DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileString", CharSet = CharSet.Unicode)]
	private static extern uint WritePrivateProfileStringW(string lpAppName, string lpKeyName, string lpString, string lpFileName);
	#endregion

	#region Методы
	/// <summary>
	/// конструктор класса
	/// </summary>
	public CIniFile()
	{
		// The path is fixed here and no member changes it, so every instance reads and writes the
		// same file.
		path = "c:\\test.ini";
	}


	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			// free managed resources
		}

	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}


	public int SetValue(string section, string key, string value)
	{
		// The API returns nonzero on success and zero on failure, and the value is passed on
		// unchanged.
		int result = (int)WritePrivateProfileStringW(section, key, value, path);

		return result;
	}

	/// <summary>
	/// перегруженная функция установки значения корректного типа int
	/// </summary>
	/// <param name="section">секция имени тэга</param>
	/// <param name="key">имя параметра</param>
	/// <param name="value">значение параметра</param>
	/// <returns>int</returns>
	public int SetValueInt(string section, string key, int value)
	{
		int result;

		// Stored as decimal text, which GetValueInt parses back.
		result = SetValue(section, key, value.ToString());

		return result;
	}

	public int SetSection(string strSection, string strKeyValue)
	{
		// strKeyValue is expected in the API's block form: key=value entries, each ended by a NUL,
		// with an extra NUL at the end. It replaces the section's contents.
		int result = (int)WritePrivateProfileSectionW(strSection, strKeyValue, path);

		return result;
	}

	public int DeleteSection(string strSection)
	{
		// Null is passed as the whole section contents and handed to WritePrivateProfileSection
		// unchanged.
		int result = SetSection(strSection, null);

		return result;
	}


    public List<string> GetValues(string section, string key)
	{
		const uint FillBufferSize = 255;
		int bufferSize;
		int attempt;
		string returnedString = null;
		int charsWritten;
		char[] splitter = { '\0' };
		List<string> result = null;

        List<string> list = null;

		attempt = 0;
		// When the buffer is short, the API truncates instead of failing. It returns size minus 1
		// for a value or size minus 2 for a name list, so any count of at least size minus 2 is
		// treated as cut and the call is repeated with a bigger buffer: 255, 510, 765 and so on.
		do
		{
			attempt += 1;
			bufferSize = (int)FillBufferSize * attempt;
			returnedString = new string('\0', bufferSize);
			// With only the key null, the API lists the section's key names, and with both null it
			// lists section names. The empty default makes a missing key yield no text.
			charsWritten = (int)GetPrivateProfileStringW(section, key, "", returnedString, (uint)bufferSize, path);
		} while (charsWritten >= bufferSize - 2);

        // The buffer starts full of NULs, so splitting on NUL with empty entries removed drops the
        // padding; for example "a\0b\0\0\0" gives [a, b].
        list = new List<string>(returnedString.Split(splitter, StringSplitOptions.RemoveEmptyEntries));

		result = list;

		return result;
	}

    public List<string> GetKeys(string section)
	{
		if (section == null)
		{
			// A null section would make GetValues return section names instead of keys, so it is
			// refused here.
			throw new NullReferenceException("Section");
		}


        List<string> list = GetValues(section, null);

		return list;
	}

    public List<string> GetSections()
	{
        List<string> list = GetValues(null, null);

		return list;
	}

	public int GetValueInt(string section, string key)
	{
		// A missing key returns the default -1; the unsigned result cast back to int stays -1.
		int result = (int)GetPrivateProfileIntW(section, key, -1, path);

		return result;
	}


	public string GetValue(string section, string key)
	{
        string str = null;

		if ((section == null) || (key == null))
		{
			throw new NullReferenceException("Section or Key");
		}

        // A missing key or an empty value gives an empty list, and ElementAt(0) then throws
        // ArgumentOutOfRangeException.
        str = GetValues(section, key).ElementAt(0);

		return str;
	}

	/// <summary>
	/// Определяет наличие пробелов в строке
	/// </summary>
	/// <param name="s">проверяемая строка</param>
	/// <returns></returns>
	private static bool Exist(string s)
	{
		Match match = null;

		Regex r = null;

        bool status;

		// With pattern a single space, the expression is " +", which matches any run of spaces;
		// for example "a b" gives true and "ab" false.
		r = new Regex(pattern + "+", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		match = r.Match(s.ToUpper());

		if (match.Success)
		{
			status = true;
		}
		else
		{
			status = false;
		}

        return status;
	}

	#endregion
	/// <summary>
	/// Static initializers run before any static method of the class, so Exist sees this value even
	/// though it is declared last.
	/// </summary>
	private static string pattern = " ";
}
