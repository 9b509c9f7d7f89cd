/*
 * Holds string key/value pairs as a ScriptableObject. A dictionary is the working copy, mirrored
 * into two parallel serialized lists because Unity does not serialize dictionaries. Awake rebuilds
 * the dictionary from the lists, and every method that changes the dictionary rewrites both lists
 * through RefreshLists. The object is loaded from Resources, with a fallback to a new empty
 * instance. Its pairs can be read with a default, read strictly, or dumped as JSON or text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityCloud
{
    public class BuildManifestObject : ScriptableObject
    {
        private const string MANIFEST_PATH = "UnityCloudBuildManifest.scriptable";

        // List of keys in the manifest dictionary
        [SerializeField]
        private List<string> keys = new List<string>();

        // List of values in the manifest dictionary
        [SerializeField]
        private List<string> values = new List<string>();

        // Actual manifest key/value pairs
        private Dictionary<string, string> manifestDict = new Dictionary<string, string>();

        // Sync SerializeField lists to the manifest dictionary
        private void RefreshLists()
        {
            // Both lists are rebuilt in full, so keys[i] always pairs with values[i], in
            // dictionary enumeration order.
            keys.Clear();
            values.Clear();
            foreach (var kvp in manifestDict)
            {
                keys.Add(kvp.Key);
                values.Add(kvp.Value);
            }
        }

        private void Awake()
        {
            manifestDict.Clear();
            // Unequal list lengths throw, and a repeated key makes Dictionary.Add throw as well.
            if (keys.Count != values.Count)
                throw new Exception("Key/Value pair size mismatch.");
            for (var i = 0; i < keys.Count; i++)
                manifestDict.Add(keys[i], values[i]);
        }

        public static BuildManifestObject LoadCloudBuildManifest()
        {
            return LoadFromResourcesOrCreateNew(MANIFEST_PATH);
        }

        public static BuildManifestObject LoadFromResourcesOrCreateNew(string resourcesPath)
        {
            var manifest = (BuildManifestObject)Resources.Load(resourcesPath, typeof(BuildManifestObject));
            // A missing asset is logged and replaced by an unsaved empty instance, so this method
            // never returns null.
            if (manifest == null)
            {
                Debug.Log(String.Format("WARNING: Manifest not found at {0}, returning empty manifest object", resourcesPath));
                manifest = ScriptableObject.CreateInstance<BuildManifestObject>();
            }
            return manifest;
        }

        public void SetValue(string key, string value)
        {
            manifestDict[key] = value;
            RefreshLists();
        }
        
        public void SetValues(Dictionary<string, object> sourceDict)
        {
            foreach (var kvp in sourceDict)
            {
                // Null values become empty strings, and other values use ToString; for example,
                // the integer 5 becomes "5".
                string val = kvp.Value != null ? kvp.Value.ToString() : string.Empty;
                manifestDict[kvp.Key] = val;
            }
            RefreshLists();
        }
        
        public string GetValue(string key, string defaultValue)
        {
            var value = defaultValue;
            if (manifestDict.ContainsKey(key))
                value = manifestDict[key];
            return value;
        }

        public string GetValue(string key)
        {
            // Throws when the key is absent or when its stored value is null.
            var value = GetValue(key, null);
            if (value == null)
                throw new KeyNotFoundException(String.Format("'{0}' not found.", key));
            return value;
        }
        
        public void ClearValues()
        {
            manifestDict.Clear();
            RefreshLists();
        }

        public Dictionary<string, string> ToDictionary()
        {
            // Returns the live dictionary; changes made through it skip RefreshLists, so the
            // serialized lists fall out of step.
            return manifestDict;
        }
        
        public string ToJson()
        {
            var keyValueList = new List<string>(manifestDict.Keys.Count);
            foreach (var kvp in manifestDict)
                keyValueList.Add(String.Format("\"{0}\":\"{1}\"", kvp.Key, kvp.Value));
            // The doubled braces in the format string emit literal braces.
            return String.Format("{{{0}}}", String.Join(",", keyValueList.ToArray()));
        }

        public override string ToString()
        {
            var sb = new StringBuilder("[BuildManifestObject]\n");
            foreach (var kvp in manifestDict)
                sb.AppendFormat("{0}={1}\n", kvp.Key, kvp.Value);
            return sb.ToString();
        }
    }
}
