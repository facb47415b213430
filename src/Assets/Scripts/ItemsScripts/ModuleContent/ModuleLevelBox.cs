/*
 * Marks a level container; id is its level number.
 */
using UnityEngine;

namespace ItemsScripts
{
    public class ModuleLevelBox : MonoBehaviour
    {
        public int id;
    }
}
