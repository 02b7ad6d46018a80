/*
 * Empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace Zalronex.Core
{
    public class PortablePrefsDeinitializator : MonoBehaviour
    {
        
    }
}
