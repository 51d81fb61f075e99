/*
 * Holds objects in process-wide memory under GUID keys, so that code holding only the string form
 * of a key can fetch them later. Each value type gets its own static dictionary through
 * StorageSlot<TValue>, so one key can hold different values for different types, and a Load must
 * use the same type argument as the matching Save. Loads remove the entry by default, so one save
 * serves one load unless removeValue is false. ViewModelStore exposes a single shared
 * ReferenceStore through static methods.
 */
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.ViewModel
{
	public sealed class Reference<T>
	{
		public T Value { get; }

		public Reference(T value)
		{
			// Rejecting null here means a null result from Load can only mean that no entry was
			// found.
			if (value == null)
				throw new ArgumentNullException(nameof(value));

			Value = value;
		}
	}

	public class ReferenceStore
	{
		/// <summary>
		/// There is one static Instance per closed generic type, so every ReferenceStore object
		/// shares the same entries for a given TValue.
		/// </summary>
		private sealed class StorageSlot<TValue>
		{
			public static readonly StorageSlot<TValue> Instance = new StorageSlot<TValue>();

			private readonly Dictionary<Guid, Reference<TValue>> references = new Dictionary<Guid, Reference<TValue>>();
			private readonly object gate = new object();

			public void Put(Reference<TValue> reference, Guid key)
			{
				lock (gate)
				{
					// Indexer assignment replaces any existing entry under the same key instead of
					// throwing.
					references[key] = reference;
				}
			}

			public Reference<TValue> Get(Guid key, bool removeValue)
			{
				lock (gate)
				{
					Reference<TValue> reference;
					// The lookup and the optional removal happen under one lock, so two concurrent
					// removing loads cannot both receive the same reference.
					bool found = references.TryGetValue(key, out reference);
					if (found && removeValue)
						references.Remove(key);
					return reference;
				}
			}

            public void Remove(Guid key)
            {
                lock (gate)
                {
                    references.Remove(key);
                }
            }

            public bool ContainsKey(Guid key)
            {
                lock (gate)
                {
                    return references.ContainsKey(key);
                }
            }
        }

		public string Save<TValue>(TValue value)
		{
			Guid key = Guid.NewGuid();
			Reference<TValue> reference = new Reference<TValue>(value);

			StorageSlot<TValue>.Instance.Put(reference, key);
			// The "N" format gives 32 hex digits with no hyphens, and Guid.Parse accepts that form
			// when the key comes back.
			return key.ToString("N");
		}

		public void Save<TValue>(string externalIdentity, TValue value)
		{
			// A null string throws ArgumentNullException and a non-GUID string throws
			// FormatException; every method here that parses a key behaves the same way.
			Guid key = Guid.Parse(externalIdentity);

			Reference<TValue> reference = new Reference<TValue>(value);

			StorageSlot<TValue>.Instance.Put(reference, key);
		}

		public TValue Load<TValue>(string externalIdentity, bool removeValue = true) where TValue : class
		{
			Guid key = Guid.Parse(externalIdentity);

			Reference<TValue> result = StorageSlot<TValue>.Instance.Get(key, removeValue);

			return result?.Value;
		}

		/// <summary>
		/// The anonymousObject argument only lets the compiler infer TValue, which allows callers
		/// to name an anonymous type; its value is never read.
		/// </summary>
		public TValue Load<TValue>(TValue anonymousObject, string externalIdentity, bool removeValue = true) where TValue : class
		{

			Guid key = Guid.Parse(externalIdentity);

			Reference<TValue> result = StorageSlot<TValue>.Instance.Get(key, removeValue);

			return result?.Value;
		}

		public void Clear<TValue>(string externalIdentity)
		{
			Guid key = Guid.Parse(externalIdentity);
			StorageSlot<TValue>.Instance.Remove(key);
		}

		public bool ContainsKey<TValue>(string externalIdentity)
		{
			Guid key = Guid.Parse(externalIdentity);
			return StorageSlot<TValue>.Instance.ContainsKey(key);
		}
	}

	public static class ViewModelStore
	{
		/// <summary>
		/// A new key is made each time the process starts, so it matches nothing saved in an
		/// earlier run.
		/// </summary>
		public static readonly string SessionViewModelStoreKey = Guid.NewGuid().ToString("N");

		private static readonly ReferenceStore store = new ReferenceStore();

		public static string Save<T>(T value)
		{
			return store.Save(value);
		}

		public static void Save<T>(string guidString, T value)
		{
			store.Save(guidString, value);
		}

		public static T Load<T>(string key, bool removeValue = true) where T : class
		{
			return store.Load<T>(key, removeValue);
		}

		public static void Clear<T>(string key)
		{
			store.Clear<T>(key);
		}

		public static bool ContainsKey<T>(string key)
		{
			return store.ContainsKey<T>(key);
		}
	}

}
