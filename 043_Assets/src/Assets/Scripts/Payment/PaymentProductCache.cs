/*
 * Keeps a string-keyed dictionary of T values in memory and persists it as one Base64 string in
 * PlayerPrefs under the cache name. Set and Remove mark the cache dirty. Save serializes the whole
 * dictionary with a BinaryFormatter only while it is dirty. Load replaces the dictionary from the
 * stored string and clears the flag. A nested binder limits which types the formatter may create
 * during Load, and one MemoryStream is shared by Save and Load and emptied before and after each
 * use.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Payment {
	/// <summary>
	/// Disk backed dictionary for storing Payment product related information.
	/// Stores and restores the information in using PlayerPrefs.
	/// Dirty platform save mechanism, but it works cross-platform
	/// </summary>
	// Dirty as in that I haven't attempted to make this memory-/diskspace-/cpu-efficient.
	/// <typeparam name="T">Type of the object in the dictionary</typeparam>
	internal class PaymentProductCache<T> {
		/// <summary>
		/// Live contents; Load swaps in a whole new dictionary instead of merging into this one.
		/// </summary>
		private Dictionary<string, T> cacheDirectory = new Dictionary<string, T>();
		private string cacheName = "";

		// careful : not thread safe, but our needs are minimal so shouldn't be a problem
		private MemoryStream formatterStream = new MemoryStream();
		private BinaryFormatter formatter = new BinaryFormatter();
		/// <summary>
		/// True after a change not yet written to PlayerPrefs; Save does nothing while it is false.
		/// </summary>
		private bool dirty = false;

		public PaymentProductCache(string cacheName) {
			this.cacheName = cacheName;
			// With the binder installed, every Deserialize in Load resolves type names through
			// CacheTypeBinder, so only types from the core library or from the assemblies that
			// make up T can be created.
			this.formatter.Binder = new CacheTypeBinder(typeof(T));
		}

		public void Set(string id, T value) {
			this.cacheDirectory[id] = value;
			this.dirty = true;
		}

		public bool Get(string id, out T value) {
			return this.cacheDirectory.TryGetValue(id, out value);
		}

		/// <summary>
		/// Only an existing key sets dirty, so removing an unknown ID never forces a rewrite.
		/// </summary>
		public void Remove(string id) {
			if (this.cacheDirectory.ContainsKey(id)) {
				this.cacheDirectory.Remove(id);
				this.dirty = true;
			}
		}

		public bool HasStoredProduct(string id) {
			return this.cacheDirectory.ContainsKey(id);
		}

		/// <summary>
		/// Returns the live key collection rather than a snapshot, so it reflects later Set and
		/// Remove calls.
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> GetStoredIDs() {
			return this.cacheDirectory.Keys;
		}

		/// <summary>
		/// The callback must not Set or Remove entries, since changing the dictionary while it is
		/// enumerated can make MoveNext throw.
		/// </summary>
		public void ExecuteForAll(System.Action<string, T> callback) {
			Dictionary<string, T>.Enumerator dictEnum = this.cacheDirectory.GetEnumerator();
			while (dictEnum.MoveNext()) {
				callback(dictEnum.Current.Key, dictEnum.Current.Value);
			}
		}

		public void Save() {
			if (this.dirty) {
				this.formatterStream.Position = 0;
				this.formatterStream.SetLength(0);
				// On failure the method returns with dirty still true, so the next Save tries
				// again and PlayerPrefs keeps the previous string.
				try {
					this.formatter.Serialize(this.formatterStream, this.cacheDirectory);
				} catch (System.Exception e) {
					Debug.LogErrorFormat("couldn't store {0} to disk.", this.cacheName);
					Debug.LogException(e);
					return;
				}
				// PlayerPrefs holds strings, so the bytes are Base64 encoded; ToArray copies only
				// the bytes written, not the stream's spare capacity.
				PlayerPrefs.SetString(this.cacheName, Convert.ToBase64String(this.formatterStream.ToArray()));
				this.formatterStream.Position = 0;
				this.formatterStream.SetLength(0);
				this.dirty = false;
			}
		}

		/// <summary>
		/// If deserialization throws, the error is logged and the dictionary already in memory
		/// stays as it was.
		/// </summary>
		public void Load() {
			if (PlayerPrefs.HasKey(this.cacheName)) {
				string serialized = PlayerPrefs.GetString(this.cacheName);
				this.formatterStream.Position = 0;
				this.formatterStream.SetLength(0);
				byte[] bytes = Convert.FromBase64String(serialized);
				this.formatterStream.Write(bytes, 0, bytes.Length);
				this.formatterStream.Position = 0;
				try {
					this.cacheDirectory = this.formatter.Deserialize(this.formatterStream) as Dictionary<string, T>;
				} catch (System.Exception e) {
					Debug.LogErrorFormat("couldn't load {0} from disk.", this.cacheName);
					Debug.LogException(e);
				}
				this.formatterStream.Position = 0;
				this.formatterStream.SetLength(0);
			}
			// Cleared even when the key is absent, so entries Set before Load are not written by
			// Save until a later change marks the cache dirty again.
			this.dirty = false;
		}

		// only lets the formatter create types from the core library and the assemblies of the cached type
		private sealed class CacheTypeBinder : SerializationBinder {
			/// <summary>
			/// Filled once in the constructor; for T = Dictionary&lt;string, Foo[]&gt; it holds the
			/// core library, from Dictionary and string, plus Foo's assembly, reached through the
			/// array element type.
			/// </summary>
			private readonly HashSet<System.Reflection.Assembly> allowedAssemblies = new HashSet<System.Reflection.Assembly>();

			public CacheTypeBinder(Type valueType) {
				this.allowedAssemblies.Add(typeof(object).Assembly);
				this.AddAssemblies(valueType);
			}

			private void AddAssemblies(Type type) {
				if (type.IsArray) {
					this.AddAssemblies(type.GetElementType());
					return;
				}
				this.allowedAssemblies.Add(type.Assembly);
				if (type.IsGenericType) {
					foreach (Type argument in type.GetGenericArguments()) {
						this.AddAssemblies(argument);
					}
				}
			}

			/// <summary>
			/// Type.GetType with throwOnError false gives null for a name that does not resolve;
			/// both that and a disallowed type raise SerializationException, which Load catches and
			/// logs.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName) {
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !this.IsAllowed(type)) {
					throw new SerializationException("type not allowed in cache: " + typeName);
				}
				return type;
			}

			/// <summary>
			/// Arrays are judged by their element type and generic types by every argument;
			/// delegates are refused even when their assembly is allowed.
			/// </summary>
			private bool IsAllowed(Type type) {
				if (type.IsArray) return this.IsAllowed(type.GetElementType());
				if (typeof(Delegate).IsAssignableFrom(type)) return false;
				if (!this.allowedAssemblies.Contains(type.Assembly)) return false;
				if (type.IsGenericType) {
					foreach (Type argument in type.GetGenericArguments()) {
						if (!this.IsAllowed(argument)) return false;
					}
				}
				return true;
			}
		}
	}
}
