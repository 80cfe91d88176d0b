/*
 * Turns text into Base64 and back, either plainly or after AES encryption in CBC mode with PKCS7
 * padding, using a key and IV fixed in the class. Both AES methods build a new Aes object through
 * CreateAes and work on UTF-8 bytes. They log any exception and return null, so a caller cannot
 * tell bad input from any other failure.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 暗号化
/// 保存データ・狩りの中断データを AES(CBC / PKCS7) で暗号化して Base64 文字列にする
/// </summary>
public static class Encryptions
{
	#region 定義

	private static readonly string AES_KEY = "rEm0nSt3r-SaVeDaTa-AeS256-KeY-01";	// 32byte
	private static readonly string AES_IV = "rEm0nSt3r-Iv-016";					// 16byte

	#endregion

	#region AES

	/// <summary>
	/// 暗号化 (失敗時は null)
	/// </summary>
	public static string EncodeAES( string _text )
	{
		// Null gives null, but an empty string still encrypts to one full padded block.
		if( _text == null ) {
			return null;
		}
		try {
			using( Aes aes = CreateAes() ) {
				using( ICryptoTransform encryptor = aes.CreateEncryptor() ) {
					byte[] src = Encoding.UTF8.GetBytes( _text );
					byte[] dst = encryptor.TransformFinalBlock( src, 0, src.Length );
					return Convert.ToBase64String( dst );
				}
			}
		}
		catch( Exception e ) {
			TraceLogUtility.Log( "EncodeAES error : " + e.Message );
			return null;
		}
	}

	/// <summary>
	/// 復号 (失敗時は null)
	/// </summary>
	public static string DecodeAES( string _base64 )
	{
		// Null and empty input both return null without trying to decrypt.
		if( string.IsNullOrEmpty( _base64 ) ) {
			return null;
		}
		try {
			using( Aes aes = CreateAes() ) {
				using( ICryptoTransform decryptor = aes.CreateDecryptor() ) {
					// Malformed Base64 throws here and invalid padding throws on the next line;
					// the catch turns both into null.
					byte[] src = Convert.FromBase64String( _base64 );
					byte[] dst = decryptor.TransformFinalBlock( src, 0, src.Length );
					return Encoding.UTF8.GetString( dst );
				}
			}
		}
		catch( Exception e ) {
			TraceLogUtility.Log( "DecodeAES error : " + e.Message );
			return null;
		}
	}

	private static Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		// ASCII makes one byte per character; the key must come out at a valid AES key length and
		// the IV at 16 bytes, or this assignment throws and the callers return null.
		aes.Key = Encoding.ASCII.GetBytes( AES_KEY );
		aes.IV = Encoding.ASCII.GetBytes( AES_IV );
		return aes;
	}

	#endregion

	#region Base64

	/// <summary>
	/// Base64 (UTF-8)
	/// </summary>
	public static string EncodeBase64( string _text )
	{
		if( _text == null ) {
			return null;
		}
		// No encryption is used here; reversing it takes only Base64 decoding and UTF-8.
		return Convert.ToBase64String( Encoding.UTF8.GetBytes( _text ) );
	}

	#endregion
}
