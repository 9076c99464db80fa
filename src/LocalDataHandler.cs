/*
 * Persists one object per file under Application.persistentDataPath. The object is serialized with
 * BinaryFormatter through a DES CryptoStream and read back with a binder that admits only types
 * from the requested type's assembly plus basic system types. The same key bytes serve as DES key
 * and IV on both sides, so LoadFile can read what SaveFile wrote.
 */
using UnityEngine;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

public class LocalDataHandler
{
	/// <summary>
	/// DES takes an 8-byte key and IV, and both come from these ASCII bytes, so the string must
	/// stay eight characters long.
	/// </summary>
	private const string ENCRYPTION_KEY = "CHANGEME";

	private string _filePath;
	
	public LocalDataHandler(string fileName)
	{
		_filePath = string.Format("{0}/{1}", Application.persistentDataPath, fileName);
	}

    public static byte[] ReadFully(Stream input)
    {
        var buffer = new byte[16*1024];
        using (var ms = new MemoryStream())
        {
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
            }
            return ms.ToArray();
        }
    }

	public void SaveFile<T>(T data)
	{
		// FileMode.Create truncates any existing file, so each save replaces the whole file.
		FileStream stream = new FileStream(_filePath, FileMode.Create, FileAccess.Write);
		BinaryFormatter formatter = new BinaryFormatter();

		System.Security.Cryptography.DESCryptoServiceProvider cryptic = new System.Security.Cryptography.DESCryptoServiceProvider(); 
		cryptic.Key = ASCIIEncoding.ASCII.GetBytes(ENCRYPTION_KEY);
		cryptic.IV = ASCIIEncoding.ASCII.GetBytes(ENCRYPTION_KEY);
		var cs = new CryptoStream(stream, cryptic.CreateEncryptor(), CryptoStreamMode.Write);

		try
		{
			formatter.Serialize(cs, data);

			// Closing the CryptoStream writes the final padded block; without it the file ends
			// early and cannot be decrypted.
			cs.Close();
		}
		finally
		{
			stream.Close();
		}
	}

	public T LoadFile<T>()
	{
		// A missing or zero-length file returns default(T), which is null for LeaderboardData.
		if(!File.Exists(_filePath))
			return default(T);

		FileStream stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read);

		if(stream.Length == 0) 
		{
			stream.Close();
			return default(T);
		}

		System.Security.Cryptography.DESCryptoServiceProvider cryptic = new System.Security.Cryptography.DESCryptoServiceProvider();
		cryptic.Key = ASCIIEncoding.ASCII.GetBytes(ENCRYPTION_KEY);
		cryptic.IV = ASCIIEncoding.ASCII.GetBytes(ENCRYPTION_KEY);
		var cs = new CryptoStream(stream, cryptic.CreateDecryptor(), CryptoStreamMode.Read);

		BinaryFormatter formatter = new BinaryFormatter();
		// Limits deserialized types to the assembly that declares T and the types IsAllowed
		// admits.
		formatter.Binder = new LocalDataBinder(typeof(T).Assembly);

		T data;
		try
		{
			data = (T)formatter.Deserialize(cs);
		}
		finally
		{
			stream.Close();
		}
		
		return data;
	}

	public void DeleteFile()
	{

		if(File.Exists(_filePath))
		{
			File.Delete(_filePath);
		}
		
	}

	private sealed class LocalDataBinder : SerializationBinder
	{
		private readonly Assembly _allowedAssembly;

		public LocalDataBinder(Assembly allowedAssembly)
		{
			_allowedAssembly = allowedAssembly;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			if (type == null || !IsAllowed(type))
				throw new SerializationException("Unexpected type in save file: " + typeName);
			return type;
		}

		/// <summary>
		/// Arrays are checked by element type. A generic type must come from the allowed assembly
		/// or System.Collections.Generic, and every type argument must also pass. Example:
		/// List&lt;LeaderboardData&gt; passes when LeaderboardData is in the allowed assembly.
		/// </summary>
		private bool IsAllowed(Type type)
		{
			if (type.IsArray)
				return IsAllowed(type.GetElementType());

			if (type.IsGenericType)
			{
				if (type.Assembly != _allowedAssembly && type.Namespace != "System.Collections.Generic")
					return false;
				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsAllowed(argument))
						return false;
				}
				return true;
			}

			return type.Assembly == _allowedAssembly || type.IsPrimitive || type.IsEnum
				|| type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
		}
	}
}
