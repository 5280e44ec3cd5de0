/*
 * Callback type taking one CEvent argument and returning nothing.
 */
using UnityEngine;

public delegate void DataEventHandlerFunction(CEvent e);
