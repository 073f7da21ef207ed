/*
 * Logging helpers with Debug-style signatures whose bodies are empty, so every call does nothing.
 */
using UnityEngine;

public class MyDebug : MonoBehaviour
{
    public static void Log(object message, Object context = null)
    {
    }

    public static void LogWarning(object message, Object context = null)
    {
    }

    public static void LogError(object message, Object context = null)
    {
    }
}
