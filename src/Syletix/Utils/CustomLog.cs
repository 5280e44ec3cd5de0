/*
 * Forwards every Unity log message to a multicast delegate of registered handlers through a lazily
 * created singleton. The first access to instance creates the object and its handler dictionary
 * and registers HandleLog with Application.RegisterLogCallback. addLog and removeLog keep the
 * dictionary and the delegate in step. example attaches a handler that spawns a TextMesh object
 * showing each message.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syletix.Utils
{
    public class CustomLog : ScriptableObject
    {
        /// <summary>
        /// Same parameters as Unity's log callback, so handlers receive the message, its stack
        /// trace and its LogType.
        /// </summary>
        public delegate void Log(string logString, string stackTrace, LogType type);
        private static CustomLog _instance;
		
        /*
         * List of all kind of logs
         */
        private Dictionary<Log, int> log_list;
        
        /*
        * The log function
        */
        private Log log;
        
        public static CustomLog instance {
            get {
                // Only the first access registers with Unity, so HandleLog is hooked in once per
                // created instance.
                if (_instance == null) {
                    _instance = CreateInstance<CustomLog>();
                    _instance.log_list = new Dictionary<Log, int>();
                    Application.RegisterLogCallback(_instance.HandleLog);
                }
                return _instance;
            }
        }
        
        
        public void addLog(Log _function) {
            // Dictionary.Add throws when the same handler is added twice, before it is attached.
            log_list.Add(_function, 0);
            log += _function;
        }
        
        /// <summary>
        /// Removing a handler that was never added leaves both the dictionary and the delegate
        /// unchanged.
        /// </summary>
        public void removeLog(Log _function) {
            log_list.Remove(_function);
            log -= _function;
        }
        
        private void HandleLog(string logString, string stackTrace, LogType type) {
            // log is null whenever no handler is attached.
            if (log != null) {
                log(logString, stackTrace, type);
            }
        }
        
        /// <summary>
        /// The first message is logged while the handler is attached, the second after it has been
        /// removed.
        /// </summary>
        public static void example() {
            // LOG FUNCTION EXAMPLE!!!
            Log state_log = delegate(string logString, string stackTrace, LogType type) {
                GameObject state_console = new GameObject("[EXAMPLE!] CustomLog");
                TextMesh text_mesh = state_console.AddComponent<TextMesh>();
                text_mesh.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
                text_mesh.renderer.material = text_mesh.font.material;
                text_mesh.text = logString;
            };
            instance.addLog(state_log);
            Debug.Log("CustomLog Test!");
            instance.removeLog(state_log);
            Debug.Log("Simple debug!");
        }
    }
}
