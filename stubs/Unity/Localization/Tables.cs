// Stand-in for Unity Localization's table types (UnityEngine.Localization.Tables): TableReference,
// TableEntryReference, StringTable and StringTableEntry.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    public struct TableReference
    {
        public string TableCollectionName { get; private set; }
        public bool IsEmpty => string.IsNullOrEmpty(TableCollectionName);

        public static implicit operator TableReference(string tableCollectionName) =>
            new TableReference { TableCollectionName = tableCollectionName };

        internal void Validate()
        {
            if (IsEmpty) throw new ArgumentException("Empty Table Reference. Must contain a Guid or Table Collection Name");
        }

        public override string ToString() => "TableReference(" + TableCollectionName + ")";
    }

    public struct TableEntryReference
    {
        public string Key { get; private set; }
        public bool IsEmpty => string.IsNullOrEmpty(Key);

        public static implicit operator TableEntryReference(string key) => new TableEntryReference { Key = key };

        internal void Validate()
        {
            if (IsEmpty) throw new ArgumentException("Empty Table Entry Reference. Must contain a Name or Key Id");
        }

        public override string ToString() => "TableEntryReference(" + Key + ")";
    }

    public class StringTableEntry
    {
        /// <summary>
        /// Key has no setter and no constructor sets it, so it stays null here, while a Unity entry
        /// takes its key from its table's shared data.
        /// </summary>
        public string Key { get; }
        public string Value { get; set; }
        public bool IsSmart { get; set; }
    }

    public class StringTable : ScriptableObject
    {
        /// <summary>
        /// Nothing fills this dictionary, so Values is always empty and GetEntry always returns
        /// null, while a Unity StringTable holds the entries loaded from its asset.
        /// </summary>
        readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();

        public ICollection<StringTableEntry> Values => entries.Values;

        public StringTableEntry GetEntry(string key) =>
            key != null && entries.TryGetValue(key, out StringTableEntry entry) ? entry : null;
    }
}
