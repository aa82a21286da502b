/*
 * Isolates tests from the current user's preferences key. The constructor snapshots the key's own
 * values with their kinds and then deletes the key, Set and Get go straight to that key, and
 * Dispose deletes whatever the tests left before restoring the snapshot.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Security.Tests
{
    /// <summary>
    /// Empties the preferences key for one test and puts back what it held afterwards.
    /// </summary>
    public sealed class RegistryScope : IDisposable
    {
        private const string KeyPath = @"Software\Interactive Intelligence\Zenrefen\Directory";
        private readonly List<Tuple<string, object, RegistryValueKind>> _saved = new List<Tuple<string, object, RegistryValueKind>>();
        private readonly bool _existed;

        public RegistryScope()
        {
            // OpenSubKey returns null when the key is absent; then nothing is saved and _existed
            // is false, so Dispose leaves the key deleted.
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                _existed = key != null;
                foreach (var name in key?.GetValueNames() ?? new string[0])
                {
                    _saved.Add(Tuple.Create(name, key.GetValue(name), key.GetValueKind(name)));
                }
            }
            // The false argument keeps DeleteSubKeyTree from throwing when the key is already
            // absent.
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
        }

        public void Set(string name, object value)
        {
            // Registry.SetValue creates the key if needed and infers the kind from the value, so
            // an int is stored as a DWORD and a string as a string value.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + KeyPath, name, value);
        }

        public object Get(string name)
        {
            // Returns null when either the key or the value is missing.
            return Registry.GetValue(@"HKEY_CURRENT_USER\" + KeyPath, name, null);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            if (_existed)
            {
                using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
                {
                    foreach (var value in _saved)
                    {
                        // Restoring each value with its saved kind keeps a DWORD as a DWORD,
                        // instead of letting SetValue infer a kind from the boxed object.
                        key.SetValue(value.Item1, value.Item2, value.Item3);
                    }
                }
            }
        }
    }
}
