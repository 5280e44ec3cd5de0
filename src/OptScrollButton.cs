/*
 * Drives a horizontal volume slider for either sound effects or music, chosen by this GameObject's
 * name being "fx_scroll" or "mus_scroll". Start places the child "btn" along local x between
 * -scroll_limit and scroll_limit from the stored volume. A touch that begins here claims the
 * slider by its touch id, and later touch events refresh last_touch. Each Update moves the knob to
 * the touch's x and writes the volume back, and releasing the touch saves player data.
 */
using UnityEngine;
using Syletix.Controllers;
using Syletix.Utils;

public class OptScrollButton : MonoBehaviour {
    private int touch_id = -1;

    private Transform btn;

    public float scroll_limit = 1f;
                                     
    private TouchData last_touch;

    // Use this for initialization
    void Start () {
        btn = transform.Find("btn");
        Vector3 pos = btn.localPosition;
        if(name == "fx_scroll") {
            // Maps a volume of 0..1 linearly onto -scroll_limit..scroll_limit; with scroll_limit 1
            // and volume 0.25, x = -1 + 2 * 0.25 = -0.5.
            pos.x = -scroll_limit + (scroll_limit * 2f * GameLevel.snd_fx_vol.Value);
        } else if(name == "mus_scroll") {
            pos.x = -scroll_limit + (scroll_limit * 2f * GameLevel.music_vol.Value);
        }
        btn.localPosition = pos;
    }

    void xOnTouchBegan(TouchData _touch_data) {
        // Only one touch drives the slider at a time; a second touch that begins while one is held
        // is ignored.
        if(touch_id < 0) {
            touch_id = _touch_data.touchId;
            last_touch = _touch_data;
            TouchController.current.add2DListener(gameObject, touch_id);
        } else {
            return;
        }
    }

    void xOnTouchAnyEvent(TouchData _touch_data) {
        last_touch = _touch_data;
    }

    void xOnTouchLeave(TouchData _touch_data) {
        if(touch_id == _touch_data.touchId){
            TouchController.current.remove2DListener(gameObject, touch_id);
            touch_id = -1;
            GameLevel.savePlayerData(true);
        }
    }

    void Update() {
        if(touch_id >= 0) {
            Vector3 touch_point = transform.position;
            touch_point.x = last_touch.world_point.x;
            // Takes the touch's world x but this object's own world y and z, then converts that
            // point to local space so it can be clamped against scroll_limit.
            Vector3 pos = transform.InverseTransformPoint(touch_point);
            pos.z = btn.localPosition.z;
            pos.y = btn.localPosition.y;

            if(pos.x > scroll_limit) {
                pos.x = scroll_limit;
            } else  if(pos.x < -scroll_limit) {
                pos.x = -scroll_limit;
            }

            if(name == "fx_scroll") {
                // Inverse of the mapping in Start: with scroll_limit 1, a knob at x = 0.5 gives
                // (0.5 + 1) / 2 = 0.75.
                GameLevel.snd_fx_vol.Value = ((pos.x + scroll_limit) / (scroll_limit * 2f));
            } else  if(name == "mus_scroll") {
                GameLevel.music_vol.Value = ((pos.x + scroll_limit) / (scroll_limit * 2f));
            }

            btn.localPosition = pos;
        }
    }
}
