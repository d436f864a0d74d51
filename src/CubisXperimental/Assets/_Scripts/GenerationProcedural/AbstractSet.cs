/*
 * Keeps a list of locked keys with no duplicates: adding a key already present is skipped, and
 * removing a key that is not present does nothing.
 */
using System.Collections.Generic;

public abstract class AbstractSet
{
    public List<string> keyLocked = new List<string>();

    public void AddKeysToLock(List<string> newKeysLocked)
    {
        foreach (string key in newKeysLocked)
        {
            AddKeyToLock(key);
        }
    }

    public void AddKeyToLock(string newKeyLocked)
    {
        if (!keyLocked.Contains(newKeyLocked))
        {
            keyLocked.Add(newKeyLocked);
        }
    }

    public void RemoveKeyLocked(string key)
    {
        if (keyLocked.Contains(key))
        {
            keyLocked.Remove(key);
        }
    }
}
