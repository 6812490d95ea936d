using System.Collections.Generic;
using UnityEngine;

        /// <summary>
        /// Master script for the loot table groups. This hands the table group assets to the loot registry and rolls a group.
        /// </summary>
        public class TableGroupMaster : MonoBehaviour
        {
            public static TableGroupMaster Instance { get; private set; }

            public const string dumpingGroundTG = "dumpingGroundTG";
            public const string dumpingGroundFreshTG = "dumpingGroundFreshTG";

            [SerializeField] private List<TableGroupEntry> tableGroupEntries = new List<TableGroupEntry>();
            /// <summary>
            /// The first instance is kept. A later one destroys only this component, not its
            /// GameObject.
            /// </summary>
            void Awake()
            {
                if (Instance != null && Instance != this)
                {
                    Destroy(this);
                }
                else
                {
                    Instance = this;
                }
            }
            void Start()
            {
                // Hands the group assets to the registry. The loaded event still waits until
                // tables have loaded too.
                LootRegistry.LoadVanillaGroups(tableGroupEntries);
            }

            public static string Roll(string groupId)
            {
                // Rolls through the registry, so mod edits and the loot-rolled hook apply.
                return LootRegistry.RollGroup(groupId);
            }
        }
