/*
 * Stores a project's build settings as a ScriptableObject asset: version, identifiers and data
 * paths, plus build and setup folders kept per machine. The folders live in a small list-backed
 * dictionary keyed by SystemInfo.deviceName, so each computer sharing the asset keeps its own
 * paths. The getters create a default entry the first time a new machine asks, and the setters
 * insert or overwrite the current machine's entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Solvira.Tools
{
    [Serializable]
    [CreateAssetMenu(fileName = "ProjectData", menuName = "Solvira/ProjectData", order = 1)]
    public class ProjectData : ScriptableObject
    {
        public Vector3Int version;
        public Texture2D icon;
        [Header("Informations")]
        public string applicationName = "ProductName";
        public string ModuleID;
        public string SolviraDataPath = "SolviraData";

        public bool generateAnInstaller = true;

        [Header("Legal informations")]
        public string uniqueDeviceIdentifier;
        public string appID;

        /// <summary>
        /// Key/value pairs are kept in a List so Unity can serialize them. Lookups are linear, and
        /// a key appears at most once as long as entries go through Add or Edit.
        /// </summary>
        [Serializable]
        public class SerializableDictionary
        {
            [Serializable]
            public class Element
            {
                public string key;
                public string value;

                public Element(string key, string value)
                {
                    this.key = key;
                    this.value = value;
                }
            }
            public List<Element> elements = new List<Element>();

            /// <summary>
            /// Both properties build a fresh list on each access, in insertion order, so
            /// Values[Count - 1] is the most recently added value.
            /// </summary>
            public List<string> Keys => elements.Select(x => x.key).ToList();
            public List<string> Values => elements.Select(x => x.value).ToList();

            /// <summary>
            /// Add and Edit each fall back to the other, so either one inserts a missing key or
            /// overwrites an existing one. The recursion stops after one hop because the Exists
            /// check then passes.
            /// </summary>
            public void Add(string key, string value)
            {
                if (Exists(key))
                {
                    Edit(key, value);
                    return;
                }
                elements.Add(new Element(key, value));
            }
            public void Edit(string key, string value)
            {
                if (!Exists(key))
                {
                    Add(key, value);
                    return;
                }

                elements.Find(x => x.key == key).value = value;
            }
            public bool Exists(string key)
            {
                return elements.Any(x => x.key == key);
            }
            /// <summary>
            /// A missing key gives an empty string instead of throwing, and the indexer's setter
            /// inserts a missing key through Edit.
            /// </summary>
            public string Get(string key)
            {
                if (Exists(key))
                {
                    return elements.Find(x => x.key == key).value;
                }
                return "";
            }

            public string this[string key]
            {
                get => Get(key);
                set => Edit(key, value);
            }

            public bool ContainsKey(string key)
            {
                return Exists(key);
            }
        }

        /// <summary>
        /// Per-machine build path keyed by device name. A first call on a new machine stores a
        /// default and returns it.
        /// </summary>
        public string GetBuildFolder()
        {
            if (buildFolder.ContainsKey(SystemInfo.deviceName))
            {
                return buildFolder[SystemInfo.deviceName];
            }
            else
            {
                // With no entries yet, the default is a Build folder next to the project's Assets
                // folder. Otherwise the new machine copies the value added last. Example: machine
                // A holds path P and machine B holds path Q, so a new machine C also gets Q.
                if (buildFolder.Keys.Count == 0)
                {
                    buildFolder.Add(SystemInfo.deviceName, Application.dataPath + "/../Build");
                }
                else
                {
                    List<string> values = buildFolder.Values;
                    buildFolder.Add(SystemInfo.deviceName, values[values.Count - 1]);
                }
            }
            return buildFolder[SystemInfo.deviceName];
        }
        public string GetSetupFolder()
        {
            if (setupFolder.ContainsKey(SystemInfo.deviceName))
            {
                return setupFolder[SystemInfo.deviceName];
            }
            else
            {
                // Same scheme as GetBuildFolder, with the current user's desktop as the first
                // default.
                if (setupFolder.Keys.Count == 0)
                {
                    setupFolder.Add(SystemInfo.deviceName, Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                }
                else
                {
                    List<string> values = setupFolder.Values;
                    setupFolder.Add(SystemInfo.deviceName, values[values.Count - 1]);
                }
            }

            return setupFolder[SystemInfo.deviceName];
        }

        public void SetBuildFolder(string path)
        {
            if (buildFolder.ContainsKey(SystemInfo.deviceName))
            {
                buildFolder[SystemInfo.deviceName] = path;
            }
            else
            {
                buildFolder.Add(SystemInfo.deviceName, path);
            }
        }
        public void SetSetupFolder(string path)
        {
            if (setupFolder.ContainsKey(SystemInfo.deviceName))
            {
                setupFolder[SystemInfo.deviceName] = path;
            }
            else
            {
                setupFolder.Add(SystemInfo.deviceName, path);
            }
        }

        /// <summary>
        /// These fields are the stores that the device-name keys read and write. They sit after the
        /// methods but are serialized with the asset like the other public fields.
        /// </summary>
        public SerializableDictionary buildFolder = new SerializableDictionary();
        public SerializableDictionary setupFolder = new SerializableDictionary();
    }

    /// <summary>
    /// An asset that only holds a reference to a ProjectData asset.
    /// </summary>
    [Serializable]
    public class ProjectDataPointer : ScriptableObject
    {
        [Header("Project Data pointer")]
        [SerializeField] public ProjectData project;
    }

    [Serializable]
    public class SoftwareInformation
    {
        public string version;
        public string moduleID;
    }
}
