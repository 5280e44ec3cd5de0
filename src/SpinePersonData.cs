/*
 * Serializable data holders for an animated character: animation timing and sound entries grouped
 * under named groups, strike parameters, chained summoning settings, weapon and combo settings,
 * and attached light effects. Only SpinePersonEffect has behavior: its update copies a host
 * transform's rotation, position and scale onto a light object, optionally following a Spine
 * bone's world placement. It reads the bone's world values as they stand, so they must be current
 * before update runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;
using Syletix.Controllers;

using Syletix.Sound;

[Serializable]
public class SpinePersonAnimation
{
    public int anim_ind;
    public String anim_name;
    public Spine.Animation animation;
    public float time_before;
    public float time_after;
    public float time_event;
    public float event_len;
    public float wait_event;
    public bool event_complited;
    public AudioClip sound;
    public float sound_time;
    public float snd_loop;
    public SpinePersonAnimation()
    {
        event_complited = false;
        snd_loop = 0;
    }

}

[Serializable]
public class SpinePersonAnimGroup
{
    public int action_ind;
    public String name = String.Empty;
    public List<SpinePersonAnimation> anim_list = new List<SpinePersonAnimation>();

    /// <summary>
    /// Seeds the list with one empty animation, so a new group never starts with an empty list.
    /// </summary>
    public SpinePersonAnimGroup()
    {
        name = "NewAnimGroup";
        SpinePersonAnimation anim = new SpinePersonAnimation();

        anim_list.Add(anim);
    }

    /// <summary>
    /// Copies only name and action_ind; the new list holds one fresh animation, not the source
    /// group's animations.
    /// </summary>
    public SpinePersonAnimGroup(SpinePersonAnimGroup _group)
    {
        name = _group.name;
        action_ind = _group.action_ind;
        SpinePersonAnimation anim = new SpinePersonAnimation();

        anim_list.Add(anim);
    }
}

[Serializable]
public class StrikeData
{
    public float strike_speed;
    public float strike_power;
    public int strike_damage;
    public int strike_if;
    public int strike_group_id;
    public float strike_f_data;
    /// <summary>
    /// Defaults are speed 2, power 0.1 and damage 1; strike_if, strike_group_id and strike_f_data
    /// stay zero.
    /// </summary>
    public StrikeData()
    {
        strike_speed = 2;
        strike_power = 0.1f;
        strike_damage = 1;
    }
}

[Serializable]
public class SummonerData
{
    public int event_type;
    public int event_next;
    public List<SpinePerson> summoned = new List<SpinePerson>();
    public List<float> summon_time = new List<float>();
    public List<bool> die_event = new List<bool>();
    public List<float> health_event = new List<float>();
    public bool custom_event;
    public float custom_data;

    public float event_time;
    public float event_health;

    public bool to_battle;
    public float to_battle_time;

    public bool complite;

    /// <summary>
    /// Everything starts zero or false except to_battle, which defaults to true.
    /// </summary>
    public SummonerData()
    {
        event_type = 0;     
        event_time = 0;
        event_next = 0;
        custom_event = false;
        custom_data = 0;

        event_health = 0;

        to_battle = true;
        to_battle_time = 0;

        complite = false;
    }

    /// <summary>
    /// Link to a further SummonerData, so settings can form a chain; it is null unless assigned.
    /// </summary>
    public SummonerData next;
}

[Serializable]
public class SpinePersonWeapon
{
    /// <summary>
    /// Repeats the field initializers and also sets name and effect_path to empty strings, so
    /// neither is null after construction.
    /// </summary>
    public SpinePersonWeapon()
    {
       name = String.Empty;
       effect_path = String.Empty;

       combo_fx1_path = String.Empty;
       combo_fx2_path = String.Empty;
       combo_num = -1;// - номер ц комбинации
       combo_pers1 = 1;// - необходимо кол. убитых на комбо
       combo_pers2 = 1;// - необходимо кол. убитых на ульту
       combo_dmg1 = 1.0f; // - множитель дамага на комбо
       combo_time1 = 5;// - длительность буста комбо
       combo_int1 = 1;// - интревал спавна маленьких молний комбо
       combo_dmg2 = 3;
       effect_id = -1;
    }

    public int type;
    public int edit_id;
    public int anim_ind;
    public String anim_name;
    public String name;
    public int damage;
    public float power;
    public float speed;

    public int effect_id = -1;
    public String effect_path;
    public GameObject effect;

    public String combo_fx1_path = String.Empty;
    public GameObject combo_fx1;

    public String combo_fx2_path = String.Empty;
    public GameObject combo_fx2;

    public int combo_num = -1;// - номер ц комбинации
    public int combo_pers1 = 1;// - необходимо кол. убитых на комбо
    public float combo_dmg1 = 1.0f; // - множитель дамага на комбо
    public float combo_time1 = 5f;// - длительность буста комбо
    public float combo_int1 = 1f;// - интревал спавна маленьких молний комбо

    public int combo_pers2 = 1;// - необходимо кол. убитых на ульту
    public float combo_dmg2 = 3;

}

[Serializable]
public class SpinePersonEffect
{
    public GameObject light_prefab;
    public GameObject light;
    public String scene_path;
    public bool z_free;
    public Vector3 pivot;
    public Vector3 rotation;
    public Vector3 scale;
    public Vector3 to_scale;

    /// <summary>
    /// Scale and to_scale start at one, so by default the multiplications in update leave the
    /// host's scale unchanged.
    /// </summary>
    public SpinePersonEffect()
    {
        pivot = new Vector3();
        rotation = new Vector3();
        scale = Vector3.one;
        to_scale = Vector3.one;
        bone_name = String.Empty;
    }

    /// <summary>
    /// A value of 1 selects the bone-following branch in update; any other value uses the plain
    /// transform follow.
    /// </summary>
    public int type;
    public Bone bone;
    public String bone_name;
    public int bone_id;

    /// <summary>
    /// Places the light relative to the given host transform each call; when light is null nothing
    /// happens.
    /// </summary>
    public void update(Transform _transform)
    {
        if (light != null)
        {
            // Both conditions are needed: type 1 with a null bone falls through to the plain
            // branch.
            if (type == 1 && bone != null)
            {
                Vector3 eul = _transform.rotation.eulerAngles;
                // The bone's world rotation minus 90 is added to the host's z angle; with host z
                // 10 and bone 120 the result is 40.
                eul.z += bone.WorldRotation - 90;
                Quaternion rot = light.transform.rotation;

                // The bone's local offset is scaled by the host scale and then rotated by the host
                // rotation: bone (2,1), scale (2,2,1) and no rotation give (4,2,0).
                Vector3 _pos = ((_transform.rotation) * Vector3.Scale(new Vector3(bone.WorldX, bone.WorldY), _transform.localScale));

                // The light's previous rotation is fully overwritten here, so its old value has no
                // effect.
                rot.eulerAngles = eul + rotation;
                light.transform.rotation = rot;
                // The pivot is rotated by the final light rotation, so in this branch it acts in
                // the light's own frame.
                _pos = _pos + _transform.position + rot * pivot;
                // Unless z_free is set, depth is forced to LightSprite.Z and the computed z is
                // discarded.
                if (!z_free)
                    _pos.z = LightSprite.Z;
                light.transform.position = _pos;

                Vector3 _my_scale = Vector3.Scale(_transform.localScale, scale);
                // Final scale is host scale times scale times to_scale times bone world scale:
                // (1,1,1), (2,2,1), one and (0.5,0.5) give (1,1,1).
                light.transform.localScale = Vector3.Scale(Vector3.Scale(_my_scale,to_scale), new Vector3(bone.worldScaleX, bone.worldScaleY, 1));                  
            }
            else
            {
                // The plain branch adds the rotation offset to the host's own angles.
                Quaternion rot = _transform.rotation;
                rot.eulerAngles =rot.eulerAngles + rotation;
                light.transform.rotation = rot;

                // Here the pivot is added in world axes without rotation, unlike the bone branch.
                Vector3 _pos = _transform.position + pivot;

                if (!z_free)
                    _pos.z = LightSprite.Z;

                light.transform.position = _pos;
                Vector3 _my_scale = Vector3.Scale(_transform.localScale, scale);            
                // Scale combines host scale, scale and to_scale, with no bone factor.
                light.transform.localScale = Vector3.Scale(_my_scale, to_scale);
            }
        }
    }
}
