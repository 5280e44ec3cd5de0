/*
 * Parameterless callback type with no return value, used for event handlers.
 */
using UnityEngine;

public delegate void EventHandlerFunction();
