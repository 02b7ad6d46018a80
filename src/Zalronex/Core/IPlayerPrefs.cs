/*
 * Contract for a string key-value store with explicit initialize and deinitialize steps.
 */
using UnityEngine;

namespace Zalronex.Core
{
    public interface IPlayerPrefs
    {
        void Initialize();
        void Deinitialize();

        void SetString(string key, string value);
        string GetString(string key);
    }
}
