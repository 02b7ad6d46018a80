/*
 * IPlayerPrefs backed directly by Unity's PlayerPrefs. Initialize and Deinitialize do nothing, and
 * every SetString saves to storage right away.
 */
using UnityEngine;

namespace Zalronex.Core.Internal
{
    public class UnityPlayerPrefs : IPlayerPrefs
    {
        public void Deinitialize()
        {
            
        }

        public void Initialize()
        {
            
        }

        public string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
