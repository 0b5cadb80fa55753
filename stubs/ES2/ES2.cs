// Stand-in for Easy Save 2 (ES2, ES2Settings): tagged values in files under
// Application.persistentDataPath, written from the calls in src/. A path is "file" or
// "file?tag=name". A file is text: a first line "ES2 <salt>", then one line per tag,
// "tag<TAB>p<TAB>base64(JSON)" in the clear or "tag<TAB>e<TAB>base64(nonce|tag|AES-GCM(JSON))"
// when the settings encrypt; the key is PBKDF2-SHA256 of the password and the file's salt, so a
// wrong password fails the GCM check and Load throws. Tag names stay readable, so Exists needs
// no password; with settings that encrypt, an entry in the clear fails to decrypt as well: Exists
// counts it absent and Load throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class ES2Settings
{
	public bool encrypt;
	public string encryptionPassword;
}

public static class ES2
{
	static readonly Dictionary<string, byte[]> keys = new Dictionary<string, byte[]>();

	public static bool Exists(string path) { return Exists(path, null); }

	public static bool Exists(string path, ES2Settings settings)
	{
		string file, tag;
		Split(path, out file, out tag);
		if (!File.Exists(file)) return false;
		string salt, entry;
		return tag == null || Read(file, out salt).TryGetValue(tag, out entry) && !(entry[0] == 'p' && Encrypts(settings));
	}

	public static void Save<T>(T value, string path, ES2Settings settings) { Write(path, JsonSerializer.Serialize(value), settings); }
	public static void Save<TKey, TValue>(Dictionary<TKey, TValue> value, string path, ES2Settings settings) { Write(path, JsonSerializer.Serialize(value), settings); }

	public static T Load<T>(string path, ES2Settings settings) { return JsonSerializer.Deserialize<T>(Fetch(path, settings)); }
	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path, ES2Settings settings) { return Load<Dictionary<TKey, TValue>>(path, settings); }

	static void Split(string path, out string file, out string tag)
	{
		int q = path.IndexOf("?tag=", StringComparison.Ordinal);
		file = Path.Combine(Application.persistentDataPath, q < 0 ? path : path.Substring(0, q));
		tag = q < 0 ? null : path.Substring(q + 5);
	}

	static Dictionary<string, string> Read(string file, out string salt)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		salt = null;
		if (!File.Exists(file)) return d;
		string[] lines = File.ReadAllLines(file);
		if (lines.Length == 0 || !lines[0].StartsWith("ES2 ")) throw new IOException("ES2: " + file + " is not an ES2 file");
		salt = lines[0].Substring(4);
		foreach (string line in lines.Skip(1))
		{
			int t = line.IndexOf('\t');
			if (t > 0) d[line.Substring(0, t)] = line.Substring(t + 1);
		}
		return d;
	}

	static void Write(string path, string json, ES2Settings settings)
	{
		string file, tag;
		Split(path, out file, out tag);
		string salt;
		Dictionary<string, string> d = Read(file, out salt);
		salt = salt ?? Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
		byte[] plain = Encoding.UTF8.GetBytes(json);
		if (Encrypts(settings))
		{
			byte[] nonce = RandomNumberGenerator.GetBytes(12), mac = new byte[16], data = new byte[plain.Length];
			using (AesGcm aes = new AesGcm(Key(settings.encryptionPassword, salt), 16)) aes.Encrypt(nonce, plain, data, mac);
			d[tag ?? ""] = "e\t" + Convert.ToBase64String(nonce.Concat(mac).Concat(data).ToArray());
		}
		else d[tag ?? ""] = "p\t" + Convert.ToBase64String(plain);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllLines(file + ".tmp", new[] { "ES2 " + salt }.Concat(d.Select(p => p.Key + "\t" + p.Value)));
		File.Move(file + ".tmp", file, true);
	}

	static string Fetch(string path, ES2Settings settings)
	{
		string file, tag, salt, entry;
		Split(path, out file, out tag);
		if (!Read(file, out salt).TryGetValue(tag ?? "", out entry)) throw new IOException("ES2: no tag '" + tag + "' in " + file);
		byte[] raw = Convert.FromBase64String(entry.Substring(2));
		if (entry[0] == 'p' && Encrypts(settings)) throw new CryptographicException("ES2: tag '" + tag + "' in " + file + " is not encrypted");
		if (entry[0] == 'p') return Encoding.UTF8.GetString(raw);
		if (!Encrypts(settings)) throw new CryptographicException("ES2: tag '" + tag + "' in " + file + " is encrypted");
		byte[] data = new byte[raw.Length - 28];
		try
		{
			using (AesGcm aes = new AesGcm(Key(settings.encryptionPassword, salt), 16))
				aes.Decrypt(raw.AsSpan(0, 12), raw.AsSpan(28), raw.AsSpan(12, 16), data);
		}
		catch (CryptographicException) { throw new CryptographicException("ES2: wrong password for tag '" + tag + "' in " + file); }
		return Encoding.UTF8.GetString(data);
	}

	static bool Encrypts(ES2Settings settings) { return settings != null && settings.encrypt; }

	static byte[] Key(string password, string salt)
	{
		string id = password + "\n" + salt;
		byte[] k;
		if (!keys.TryGetValue(id, out k))
			keys[id] = k = Rfc2898DeriveBytes.Pbkdf2(password ?? "", Convert.FromBase64String(salt), 100000, HashAlgorithmName.SHA256, 32);
		return k;
	}
}
