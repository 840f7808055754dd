/*
 * An asset that snapshots Language.Get results for its keys through Cache, so that Get answers
 * from the stored pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LanguagePrefetch : ScriptableObject
{
	public string[] prefetchKeys;
	
	public LanguageCode currentCode;
	public KeyValuePair[] storedValues;
	
	public string Get(string key)
	{
		// Linear search. With duplicate keys the first pair wins, and a missing key returns the
		// key itself after a warning.
		foreach (KeyValuePair kv in storedValues) {
			if (key == kv.key)
				return kv.val;
		}
		
		Debug.LogWarning("No entry for key " + key);
		return key;
	}
	
	public void Cache()
	{
		storedValues = new KeyValuePair[prefetchKeys.Length];
		for (int i = 0 ; i < prefetchKeys.Length ; i++) {
			storedValues[i] = new KeyValuePair(prefetchKeys[i], Language.Get(prefetchKeys[i]));
		}
	}
	
	[Serializable]
	public class KeyValuePair
	{
		public string key;
		public string val;
		
		public KeyValuePair(string k, string v) { key = k; val = v; }
	}
}
