/*
 * Turns touches, or the left mouse button when there are none, into named messages sent with
 * SendMessage to the object under each finger. Each frame touchTest hit-tests a point against 2D
 * colliders first and falls back to a 3D raycast only on a 2D miss. touchEvent turns the phase
 * into began, tap, drag, over/out, moved, stay or cancel messages, using the per-finger started
 * and overed slots. Finger ids seen last frame but not this one are treated as ended. Objects
 * registered per finger id also get every event's TouchData through xOnTouchAnyEvent.
 */
using UnityEngine;
using Syletix.Controllers;
using System.Collections.Generic;

namespace Syletix.Controllers {
	public class TouchController : MonoBehaviour {

		public Camera current_camera;

		public static TouchController current;

		/// <summary>
		/// Names of the methods the messages call on receivers; with DontRequireReceiver, objects
		/// without such a method are passed over without error.
		/// </summary>
		private string ON_BEGAN = "xOnTouchBegan";
		private string ON_TAP = "xOnTap";
		private string ON_ENDED = "xOnTouchEnded";
		private string ON_MOVED = "xOnTouchMoved";
		private string ON_STAY = "xOnTouchStay";
		private string ON_CANCEL = "xOnTouchCancelled";
		
		private string ON_OVER = "xOnTouchOver";
		private string ON_OUT = "xOnTouchOut";
		private string ON_LEAVE = "xOnTouchLeave";
		
		private string ON_DRAG_IN = "xOnTouchDragIn";
		private string ON_DRAG_OVER = "xOnTouchDragOver";

		private string ON_ANY_EVENT = "xOnTouchAnyEvent";

		public bool mouseDebug = true;
		public bool anable3D = true;
		public bool anable2D = true;


		/// <summary>
		/// Touches seen in the previous frame, keyed by finger id; compared with the current frame
		/// to find fingers that vanished.
		/// </summary>
		private Dictionary<int, Touch> last_touches = new Dictionary<int, Touch>();

		/// <summary>
		/// Indexed by finger id, so ids must be below 100: the object a touch began on, and the
		/// object it is currently over.
		/// </summary>
		private GameObject[] started = new GameObject[100];
		private GameObject[] overed = new GameObject[100];

		/// <summary>
		/// Per-finger listener lists, created in Start, so add and remove calls need Start to have
		/// run.
		/// </summary>
		List<GameObject>[] listeners2d = new List<GameObject>[100];
		List<GameObject>[] listeners3d = new List<GameObject>[100];

		// Use this for initialization
		void Start() {

			int _count = listeners2d.Length;

			for(int _i = 0; _i<_count; _i++) listeners2d[_i] = new List<GameObject>();
			for(int _i = 0; _i<_count; _i++) listeners3d[_i] = new List<GameObject>();

			current = this;
		}

		void OnDestroy() {
			current = null;
		}

		// Update is called once per frame
		void Update() {

			touchTest();

		}

		private void touchTest() {

			// Without a camera, one frame is spent picking Camera.main and no input is handled.
			if(current_camera == null) {
				current_camera = Camera.main;
				return;
			}

			// Copy of last frame's ids; each id seen again is removed, so what stays has ended.
			// Fingers 0 and 1 last frame and only 0 now leaves 1.
			Dictionary<int, Touch> _all_ended_touches = new Dictionary<int, Touch>(last_touches);
			
			last_touches.Clear();
			
			int _all_touch_count = Input.touchCount;
			for (int _touch_index = 0; _touch_index < _all_touch_count; _touch_index++) {
				
				Touch _touch = Input.GetTouch(_touch_index);
				int _fingerId = _touch.fingerId;
				
				if(_all_ended_touches.ContainsKey(_fingerId)) _all_ended_touches.Remove(_fingerId);
				
				last_touches.Add(_fingerId, _touch);

				bool _try3d = true;

				if(anable2D) {
					// A 2D hit stops the 3D test for this touch; with 2D off, 3D is always tried.
					_try3d = !touch2d(_touch.phase, _touch, _touch_index, _fingerId, _touch.position);
				}

				if(anable3D && _try3d) {
					touch3d(_touch.phase, _touch, _touch_index, _fingerId, _touch.position);
				}
				
			}

			// mouse
			if(_all_touch_count == 0 && mouseDebug) {
				
				// Canceled stands for no mouse event; down, up and held map to Began, Ended and
				// Moved, sent as finger 0 with a default Touch.
				TouchPhase _mouse_event = TouchPhase.Canceled;
				
				if(Input.GetMouseButtonDown(0)) _mouse_event = TouchPhase.Began;
				else if(Input.GetMouseButtonUp(0)) _mouse_event = TouchPhase.Ended;
				else if(Input.GetMouseButton(0)) _mouse_event = TouchPhase.Moved;
				
				if(_mouse_event != TouchPhase.Canceled) {
					
					Touch _touch = new Touch();
					int _fingerId = 0;
					
					if(_all_ended_touches.ContainsKey(_fingerId)) _all_ended_touches.Remove(_fingerId);
					
					last_touches.Add(_fingerId, _touch);

					bool _try3d = true;
					
					if(anable2D) {
						_try3d = !touch2d(_mouse_event, _touch, 0, _fingerId, Input.mousePosition);
					}
					
					if(anable3D && _try3d) {
						touch3d(_mouse_event, _touch, 0, _fingerId, Input.mousePosition);
					}
						
					
				}
				
			}
			
			foreach(var _ended in _all_ended_touches) {
				int _fingerId = _ended.Key;
				// A finger whose Ended phase hit an object already had started cleared by
				// touchEvent; otherwise its start object gets xOnTouchLeave here. Enabled listener
				// lists get an empty TouchData for the finger.
				GameObject _started = started[_fingerId];
				
				TouchData _touch_data = new TouchData(_fingerId);
				
				if(_started != null) {
					_started.SendMessage(ON_LEAVE, _touch_data, SendMessageOptions.DontRequireReceiver);
					
					started[_fingerId] = null;
					overed[_fingerId] = null;
				}

				if(anable2D) {
					_touch_data.is_2d = true;
					dispatchToListener(listeners2d, _fingerId, _touch_data);
				}
				
				if(anable3D) {
					// The 3D listeners get a separate TouchData, so is_2d stays false for them.
					dispatchToListener(listeners3d, _fingerId, new TouchData(_fingerId));
				}

			}
		}

		public void add2DListener(GameObject _listener, int _touchId) {
			listeners2d[_touchId].Add(_listener);
		}

		public void remove2DListener(GameObject _listener, int _touchId) {
			listeners2d[_touchId].Remove(_listener);
		}

		public void add3DListener(GameObject _listener, int _touchId) {
			listeners3d[_touchId].Add(_listener);
		}
		
		public void remove3DListener(GameObject _listener, int _touchId) {
			listeners3d[_touchId].Remove(_listener);
		}

		/// <summary>
		/// Sends xOnTouchAnyEvent with the same data to each object registered for that finger id.
		/// </summary>
		public void dispatchToListener(List<GameObject>[] _listeners, int _touchId, TouchData _touch_data) {
			
			// A copy is walked, so listeners added or removed during dispatch change only the next
			// event.
			List<GameObject> _touch_listeners = new List<GameObject>(_listeners[_touchId]);
			
			int _count = _touch_listeners.Count;
			for(int _i = 0; _i<_count; _i++) _touch_listeners[_i]
				.SendMessage(ON_ANY_EVENT, _touch_data, SendMessageOptions.DontRequireReceiver);
			
		}

		private bool touch3d(TouchPhase _phase, Touch _touch, 
		                  int _touch_index, int _fingerId, Vector2 _position) {

			RaycastHit _hit;
			// A ray from the camera through the screen point; the nearest hit object gets the
			// phase messages.
			Ray _ray = current_camera.ScreenPointToRay(_position);
			
			if(Physics.Raycast(_ray, out _hit)) {					
				GameObject _gameObject = _hit.transform.gameObject;
				TouchData _touch_data = new TouchData(_gameObject, _phase, 
				                                      _touch, _position, _fingerId, _ray, _hit);

				touchEvent(_phase, _fingerId, _position, _gameObject, _touch_data);
				
				dispatchToListener(listeners3d, _fingerId, _touch_data);
				
				return true;
			}
			
			// On a miss, the object the finger was over gets xOnTouchOut, and listeners still get
			// the data with a null target.
			GameObject _overed = overed[_fingerId];
			
			TouchData _miss_data = new TouchData(null, _phase, 
			                                       _touch, _position, _fingerId, _ray, _hit);
			
			if(_overed!=null) {
				_overed.SendMessage(ON_OUT, _miss_data, SendMessageOptions.DontRequireReceiver);

				overed[_fingerId] = null;
			}

			dispatchToListener(listeners3d, _fingerId, _miss_data);

			return false; 
		}

		private bool touch2d(TouchPhase _phase, Touch _touch, 
		                  int _touch_index, int _fingerId, Vector2 _position) {

			// The screen point at depth 0 is mapped to world space; Physics2D.OverlapPoint then
			// returns one collider at that point.
			Vector3 _pos3 = current_camera.ScreenToWorldPoint(new Vector3(_position.x, _position.y, 0));
			Vector2 _point = new Vector2(_pos3.x, _pos3.y);

			Collider2D _collider = Physics2D.OverlapPoint(_point);
			if(_collider) {					
				GameObject _gameObject = _collider.gameObject;
				TouchData _touch_data = new TouchData(_gameObject, _phase, 
				                                      _touch, _position, _fingerId, _point);
				
				touchEvent(_phase, _fingerId, _position, _gameObject, _touch_data);
				
				dispatchToListener(listeners2d, _fingerId, _touch_data);
				
				return true;
			}
			
			GameObject _overed = overed[_fingerId];
			
			TouchData _miss_data = new TouchData(null, _phase, 
			                                       _touch, _position, _fingerId, _point);
			
			if(_overed!=null) {
				_overed.SendMessage(ON_OUT, _miss_data, SendMessageOptions.DontRequireReceiver);
				
				overed[_fingerId] = null;
			}
			
			dispatchToListener(listeners2d, _fingerId, _miss_data);
			
			return false; 
		}

		private void touchEvent(TouchPhase _phase, int _fingerId, Vector2 _position, 
		                        GameObject _gameObject, TouchData _touch_data) {

			switch(_phase) {
				
			// Began records the object as both the start and the current over target.
			case TouchPhase.Began:
				
				started[_fingerId] = _gameObject;
				overed[_fingerId] = _gameObject;
				
				_gameObject.SendMessage(ON_BEGAN, _touch_data, SendMessageOptions.DontRequireReceiver);

				break;
				
			// Ended on the start object is a tap, followed by ended and leave. Ended elsewhere
			// after a start is a drag: the drop object gets xOnTouchDragIn with trans_object set
			// to the start object, and the start object gets xOnTouchDragOver as its own target
			// with trans_object set to the drop object. With no start, only ended is sent. Both
			// slots are then cleared.
			case TouchPhase.Ended:
				
				GameObject _started = started[_fingerId];
					
				if(_started == _gameObject) {
					
					_gameObject.SendMessage(ON_TAP, _touch_data, SendMessageOptions.DontRequireReceiver);	
					_gameObject.SendMessage(ON_ENDED, _touch_data, SendMessageOptions.DontRequireReceiver);
					_gameObject.SendMessage(ON_LEAVE, _touch_data, SendMessageOptions.DontRequireReceiver);
					
				} else if(_started!=null) {
					
					_gameObject.SendMessage(ON_DRAG_IN, _touch_data.cloneWithTransObject(_started), 
					                        SendMessageOptions.DontRequireReceiver);
					_started.SendMessage(ON_DRAG_OVER, _touch_data.cloneWithTransObject(_gameObject, _started), 
					                        SendMessageOptions.DontRequireReceiver);
					
					_started.SendMessage(ON_LEAVE, _touch_data, SendMessageOptions.DontRequireReceiver);
					_gameObject.SendMessage(ON_ENDED, _touch_data, SendMessageOptions.DontRequireReceiver);
					
				} else {
					_gameObject.SendMessage(ON_ENDED, _touch_data, SendMessageOptions.DontRequireReceiver);
				}
				
				started[_fingerId] = null;
				overed[_fingerId] = null;
				
				break;
				
			case TouchPhase.Moved:
				
				// When the finger crosses to a new object, the old one gets out and the new one
				// gets over before the moved message.
				if(overed[_fingerId] != _gameObject) {
					
					GameObject _overed = overed[_fingerId]; // старый overed
					if(_overed!=null) {
						_overed.SendMessage(ON_OUT, _touch_data, SendMessageOptions.DontRequireReceiver);
					}
					
					_gameObject.SendMessage(ON_OVER, _touch_data, SendMessageOptions.DontRequireReceiver);
					
				}
				
				overed[_fingerId] = _gameObject;

				_gameObject.SendMessage(ON_MOVED, _touch_data, SendMessageOptions.DontRequireReceiver);	
				
				break;
				
			case TouchPhase.Stationary:
				
				_gameObject.SendMessage(ON_STAY, _touch_data, SendMessageOptions.DontRequireReceiver);
				
				break;
				
			case TouchPhase.Canceled:
				
				_gameObject.SendMessage(ON_CANCEL, _touch_data, SendMessageOptions.DontRequireReceiver);
				
				break;
				
			}

		}
		

	}

	/// <summary>
	/// Event payload in three shapes: a 3D hit with ray and hit, a 2D hit with world_point and
	/// is_2d set, or an empty record with only touchId and is_empty set, used for fingers that
	/// vanished.
	/// </summary>
	public class TouchData : System.ICloneable {
		
		public GameObject target;
		public GameObject trans_object;
		
		public TouchPhase phase;
		public Touch touch;
		public Vector2 screen_point;
		public int touchId;
		
		public bool is_2d = false;
		public bool is_empty = false;
		
		public Ray ray;
		public RaycastHit hit;
		
		public Vector2 world_point;
		
			
		public TouchData(GameObject _target, TouchPhase _phase, Touch _touch, 
		                 Vector2 _screen_point, int _touchId,
		                 Ray _ray, RaycastHit _hit) {
			
			target = _target;
			phase = _phase;
			touch = _touch;
			screen_point = _screen_point;
			touchId = _touchId;
			
			ray = _ray;
			hit = _hit;
			
		}
		
		public TouchData(GameObject _target, TouchPhase _phase, Touch _touch, 
		                 Vector2 _screen_point, int _touchId,
		                 Vector2 _world_point) {
			
			target = _target;
			phase = _phase;
			touch = _touch;
			screen_point = _screen_point;
			touchId = _touchId;
			
			world_point = _world_point;
			
			is_2d = true;
		}
		
		public TouchData(int _touchId) {
			
			touchId = _touchId;
			
			is_empty = true;
			
		}
		
		/// <summary>
		/// Shallow copy: struct fields such as touch, ray and hit are copied, while target and
		/// trans_object still refer to the same GameObjects.
		/// </summary>
		public TouchData cloneWithTransObject(GameObject _trans_object) {
			
			TouchData _clone = this.Clone() as TouchData;
			_clone.trans_object = _trans_object;
			return _clone;
			
		}
		
		/// <summary>
		/// Also replaces target, so the drag-over message can name the start object as its own
		/// target.
		/// </summary>
		public TouchData cloneWithTransObject(GameObject _trans_object, GameObject _target) {
			
			TouchData _clone = this.Clone() as TouchData;
			_clone.target = _target;
			_clone.trans_object = _trans_object;
			return _clone;
			
		}
		
		
		public object Clone () {
			return MemberwiseClone();
		}
		
	}

	
}
