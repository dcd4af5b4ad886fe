using System;
using System.IO;
using System.Security.Cryptography;

namespace ZallaFen.Encryption
{
	/// <summary>
	/// Summary description for SDEncryption.
	/// </summary>
	public class SDEncryption
	{
		//Vector-Bytes
		private byte [] mVectorbytes=new byte[16];

		//Salt-Bytes
		private byte [] mSalt=new byte[8];

		//Key for Symmetric-Encryption
		private string mPassword = "<encryption-password>";

		public SDEncryption()
		{
		}

		public string Password
		{
			get
			{
				return mPassword;
			}
			set
			{
				mPassword = value;
			}
		}

		/// <summary>
		/// Encrypt and Decrypt derive the key from Password and mSalt in the same way and use the
		/// same vector bytes. Changing the password, salt, vector or derivation arguments makes
		/// earlier output undecryptable. Any exception yields "". An empty Text still gives a
		/// non-empty result, because padding adds one full 16-byte block.
		/// </summary>
		public string Encrypt(string Text)
		{
			try
			{
				//Schlüssel aus dem Passwort ableiten
				PasswordDeriveBytes derivation=new PasswordDeriveBytes(this.Password,mSalt);

				//Abgeleiteter geheimer Schlüssel
				byte[] key=derivation.CryptDeriveKey("RC2","SHA1",128,mSalt);

				//Klartext in Bytes umwandeln
				byte[] bytePlaintext=System.Text.Encoding.UTF8.GetBytes(Text);

				//Symmetrische Verschlüsselung definieren
				using (RijndaelManaged myAlgorithm=new RijndaelManaged())
				{
					//Cipher-Block mode
					myAlgorithm.Mode=CipherMode.CBC;

					//encryption object
					ICryptoTransform transform=myAlgorithm.CreateEncryptor(key,mVectorbytes);

					//Speicher streamen
					using(MemoryStream memStream = new MemoryStream())
					{
						//define cryption stream behind mem stream
						using(CryptoStream cryptoStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write))
						{
							//Verschlüsseln
							cryptoStream.Write(bytePlaintext, 0, bytePlaintext.Length);
									
							//Datenstrom leeren
							cryptoStream.FlushFinalBlock();

							//Verschlüsselung in Datenstrom holen
							byte[] bytEncrypted = memStream.ToArray();

							//Speicher und Datenstrom schließen
							memStream.Close();
							cryptoStream.Close();

							//verschlüsselung in base64-string umwandeln
							string encryptedstring=System.Convert.ToBase64String(bytEncrypted);
                
							//string Rückgeben
							return encryptedstring;
						}
					}
				}
			}

			catch(Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Returns "" for invalid Base64, a wrong password or any other failure, so "" cannot be
		/// told apart from an encrypted empty string.
		/// </summary>
		public string Decrypt(string Text)
		{
			try
			{
				//Schlüssel aus dem Passwort ableiten
				PasswordDeriveBytes derivation=new PasswordDeriveBytes(this.Password,mSalt);

				//Abgeleiteter geheimer Schlüssel
				byte[] key=derivation.CryptDeriveKey("RC2","SHA1",128,mSalt);

				//encrypted string in bytes umwandeln
				byte[] bytEncrypted = System.Convert.FromBase64String(Text);

				//symmetrische Verschlüsselung definieren
				using (RijndaelManaged myAlgorithm=new RijndaelManaged())
				{
					//Cipher-Block Modus
					myAlgorithm.Mode=CipherMode.CBC;

					//decryption object
					ICryptoTransform transform=myAlgorithm.CreateDecryptor(key,mVectorbytes);

					//memorystream erstellen
					using(MemoryStream inmemStream = new MemoryStream(bytEncrypted))
					{
						//cryptostream erstellen
						using(CryptoStream incryptoStream = new CryptoStream(inmemStream, transform, CryptoStreamMode.Read))
						{
							// Ciphertext is never shorter than its plaintext, so its length is a
							// large enough buffer.
							byte[] plainText=new byte[bytEncrypted.Length];
							int DecryptedCount=incryptoStream.Read(plainText,0,plainText.Length);

							inmemStream.Close();
							incryptoStream.Close();

							// Only DecryptedCount bytes are decoded. For example, 5 plaintext
							// bytes arrive in a 16-byte buffer and the trailing 11 are ignored.
							string original=System.Text.Encoding.UTF8.GetString(plainText,0,DecryptedCount);
							return original;
						}
					}
				}
			}

			catch(Exception){
				return "";
			}
		}
	} //end class SDEncryption
} //end namespace
