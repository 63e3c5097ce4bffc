/*
 * Serializable key balance: allKeys counts keys ever granted, usedKeys those spent, ableKeys the
 * spendable rest. Each method changes two counters by the same amount, so allKeys equals usedKeys
 * plus ableKeys while only these methods change them.
 */
using UnityEngine;

namespace QuickClips
{
    [System.Serializable]
    public class KeyData
    {
        [SerializeField] private int allKeys;
        [SerializeField] private int usedKeys;
        [SerializeField] private int ableKeys;

        public int AllKeys { get { return allKeys; } set { allKeys = value; } }
        public int UsedKeys { get { return usedKeys; } set { usedKeys = value; } }
        public int AbleKeys { get { return ableKeys; } set { ableKeys = value; } }


        public void AddNewKeys(int keys) { allKeys += keys; ableKeys += keys; }
        public void UseKeys(int keys) { usedKeys += keys; ableKeys -= keys; }
        public void UseOneKey() { usedKeys += 1; ableKeys -= 1; }
    }
}
