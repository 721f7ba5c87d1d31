/*
 * Encrypts strings to Base64 text and decrypts them back with Rijndael, using a key derived from
 * the fixed password and the same IV on both sides. The public Encrypt runs UTF-8 bytes through
 * the private byte Encrypt; Decrypt reads the stream that InternalDecrypt returns.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class ProtectionManager {

	private const string key = "YOUR_ENCRYPTION_KEY";

	// Encrypt
	public static string Encrypt (string str)
	{
		byte[] dataToEncrypt = Encoding.UTF8.GetBytes(str);  
		return Convert.ToBase64String(Encrypt(dataToEncrypt, key));
	}

	// Decrypt
	public static string Decrypt (string str)
	{
		string decrypted;
		try
		{	
			// No decryption happens yet; bytes are decrypted as the reader pulls them, and
			// ReadToEnd decodes them as UTF-8, mirroring Encrypt.
			var decryptor = InternalDecrypt(Convert.FromBase64String(str), key);
			StreamReader reader = new StreamReader(decryptor);
			decrypted = reader.ReadToEnd();
			decryptor.Close();
			decryptor.Dispose();
			reader.Close(); 
			reader.Dispose();
			
		}
		catch(CryptographicException) 
		{
			return null;
		} 
		return decrypted;
	}

	private static byte[] Encrypt(byte[] data, string password){
		SymmetricAlgorithm algorithm = Rijndael.Create();
		ICryptoTransform transform = algorithm.CreateEncryptor(
			new PasswordDeriveBytes(password,null).GetBytes(16), new byte[16]);
		MemoryStream buffer = new MemoryStream();
		CryptoStream stream = new CryptoStream(buffer,transform,CryptoStreamMode.Write);
		stream.Write(data,0,data.Length);
		// Writes the padded last block; without it ToArray would lack the final block.
		stream.FlushFinalBlock();
		byte[] encrypted = buffer.ToArray();
		buffer.Close();
		buffer.Dispose();
		stream.Close();
		stream.Dispose();
		transform.Dispose();
		return encrypted;
	}
	
	private static CryptoStream InternalDecrypt(byte[] data, string password){ 
		SymmetricAlgorithm algorithm = Rijndael.Create();
		ICryptoTransform transform = algorithm.CreateDecryptor(
			new PasswordDeriveBytes(password,null).GetBytes(16), new byte[16]);
		MemoryStream buffer = new MemoryStream(data);
		 // The caller owns this unread stream and must close it.
		 return new CryptoStream(buffer,transform,CryptoStreamMode.Read); 
	}
}
