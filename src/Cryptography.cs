/*
 * Static pass-throughs to SimpleEncryption, used by RegistryManager to encrypt backup strings and
 * decrypt them on restore.
 */
using UnityEngine;
using Sabresaurus.PlayerPrefsExtensions;

public class Cryptography : MonoBehaviour {
	public static string Encrypt (string inputText) {
		return SimpleEncryption.EncryptString (inputText);
	}

	public static string Decrypt (string inputText) {
		return SimpleEncryption.DecryptString (inputText);
	}
}
