/*
 * Keeps its GameObject alive across scene loads, marked once in Awake.
 */
using UnityEngine;

namespace TalteBex
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
