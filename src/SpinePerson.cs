/*
 * Runs one animated fighter in a horizontally scrolling battle: the player, an enemy bot, a prize,
 * a totem, or a helper effect spawned from another SpinePerson prefab. initInGame picks a
 * per-frame routine by game_group and logic_type, and LateUpdate calls it through runCycle. Most
 * routines tick the AnyFnc and Poison_F timer lists, advance animation timing, and move the object
 * against the shared ground scroll and the player. Start methods set anim_state and one-shot
 * callbacks, then startAnimGroup and startAnim chain animations through Spine's start and complete
 * events. Hits run from attack windows into endAttack, which picks targets from
 * GameLevel.battle_objects and applies them through attackTo.
 */
using System;
using Syletix;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Spine;


using Random = UnityEngine.Random;






public class SpinePerson : MonoBehaviour 
{
	public	bool 						need_update		= false;

	public	int 						tex_max_size	= 10;
	public	int 						tex_max_quality	= 10;
	public	int 						tex_pack_method	= 2;
	public	int 						tex_padding		= 1;
	
	public	AudioClip					init_sound;

	public	SkeletonAnimation			spine_anim;
	/// <summary>
	/// Animation groups indexed by the *_anim_id fields. Each group is a list of entries that
	/// startAnimGroup plays in order, and endAnimGroup restarts the group when it ends unless
	/// end_group_f returns true.
	/// </summary>
	public	List<SpinePersonAnimGroup>	anim_groups		= new List<SpinePersonAnimGroup>();
	
	/// <summary>
	/// The group and entry index now playing. anim_group_len caches the group's entry count so
	/// endAnim can tell when the last entry has finished.
	/// </summary>
	public	SpinePersonAnimGroup		anim_group;
	public	int							anim_group_len;
	public	int							anim_id;
	
	/// <summary>
	/// Attached effect objects that follow this person. Every positioning pass calls
	/// update(transform) on each entry, and damage, period damage and combo code add and remove
	/// entries at run time.
	/// </summary>
	public	List<SpinePersonEffect>		light_prefabs;
	public	List<Bone>					bones;
	

	
	public	tk2dSprite					shadow_prefab;
	public	tk2dSprite					shadow;
	public	Vector3						shadow_pos;
	public	Vector3						shadow_scale;

	public	SpinePerson					dust_prefab;
	public	SpinePerson					shield_prefab;
	public	SpinePerson					spine_effect;
	
	public	ParticleSystem				attack_effect;	
	public	ParticleSystem				alt_effect;
	
	private	SpinePerson					dust;
	private	SpinePerson					shield;
	
	public	SpinePerson					self;
	
	public	List<SpinePerson>			armors			= new List<SpinePerson>(3);
	public	int							armor_id;
	
	/// <summary>
	/// weapon_anim_id is the Spine animation index that the player's attack plays instead of the
	/// group's own animation (see startAnim). sword_id and molot_id remember the last weapon chosen
	/// of type 0 and of any other type.
	/// </summary>
	public	int							weapon_anim_id;
	public	int							weapon_id;
	public	int							sword_id;
	public	int							molot_id;
	public	List<SpinePersonWeapon>		weapons;
	
	public	int							logic_type;
	
	/// <summary>
	/// Summon stages. initInGame links each entry to the following one through next and arms it
	/// according to its event_type.
	/// </summary>
	public	List<SummonerData>			summon			= new List<SummonerData>();
	
	public	Material					health_bar;
	
	public	int							summoned;
	public	SpinePerson					summoner;
	
	/// <summary>
	/// Combo counters. A hitting attack raises the *_st value by one. When it has reached the *_max
	/// value, the next endAttack with combo_flag set fires the weapon's combo effects and resets
	/// the counter to zero. A negative max skips combos entirely.
	/// </summary>
	public	float						sw_combo_st		= 0;
	public	float						sw_combo_max	= 5;
	public	float						mol_combo_st	= 0;
	public	float						mol_combo_max	= 5;
	
	
	
	/// <summary>
	/// Horizontal extents relative to the person's x. The player takes xMax of its rects and bots
	/// take xMin, so right_x and fight_x mark the edge that faces the other side.
	/// </summary>
	public	float						size_x;
	public	float						fight_size;
	
	/// <summary>
	/// Local rectangles: body_rect is the body extent, strike_rect the reach and shot origin, and
	/// fx_rect the area that the freeze combo effect is scaled to fit.
	/// </summary>
	public	Rect						body_rect		= new Rect(-1f, -1f, 1f, 1f);
	public	Rect						strike_rect		= new Rect(-1f, -1f, 1f, 1f);
	public	Rect						fx_rect			= new Rect(-1f, -1f, 1f, 1f);
	
	public	int							game_group		= -1;
	public	float						anim_speed		= 1;
	public	float						fight_speed		= 2;
	public	float						fight_power		= 1;
	public	float						pain_power		= 1;
	
	public	float						fight_damage	= 1;
	
	/// <summary>
	/// initInGame copies health into max_health, so the inspector value of health is the starting
	/// total, and the health bar shows health / max_health.
	/// </summary>
	public	float						max_health		= 2;
	public	float						health			= 2;
	
	/// <summary>
	/// Cooldown counters that count up by frame time toward fight_speed, med_speed and
	/// shield_speed; an action is ready once its counter reaches its limit.
	/// </summary>
	public	float						fight_cd;
	public	float						med_cd;
	public	float						med_speed;
	public	float						med_pow;
	
	/// <summary>
	/// Multiplier on incoming damage in attackTo, where 1 means no shield. shieldON sets it to 1 -
	/// factor, so an absorb value of 0.25 lets 75% of each hit through.
	/// </summary>
	public	float						shield_factor	= 1;
	public	float						shield_absorp	= 0;
	public	float						shield_cd;
	public	float						shield_speed;
	public	float						shield_time;
	
	/// <summary>
	/// Strike variants. setStrike adds the chosen entry's damage, power and speed to the current
	/// weapon's values and selects the entry's attack group.
	/// </summary>
	public	List<StrikeData>			strikes			= new List<StrikeData>();
	public	int							strike_type		= 0;
	
	/// <summary>
	/// pos_x starts as an editor value and is converted once in initInGame by (pos_x - 512) / 100 *
	/// GameLevel.screen_ratio. now_x is the live position; right_x and fight_x are now_x plus
	/// size_x and plus fight_size.
	/// </summary>
	public	float						pos_x			= 6.5f;
	public	float						now_x			= 1;
	public	float						right_x;
	public	float						fight_x;
	
	public	float						pos_y			= -1.84f;
	public	float						now_y			= 1;
	
	/// <summary>
	/// Depth of the person. Bots shift it by twice their random vertical offset, so each row gets
	/// its own depth.
	/// </summary>
	private	float						pos_z			= 4;
	
	/// <summary>
	/// Own running speed, added per second to now_x while a bot is in the run state; negative
	/// values move left. speed_scale multiplies it and the fight cooldown, and the slow and freeze
	/// combos set speed_scale to 0.25 and 0.
	/// </summary>
	public	float						speedX			= -4;
	public	float						speed_scale		= 1;
	public	float						self_speed		= 1;
	
	/// <summary>
	/// Recoil state set by attackTo. recoil_speed_y is the hop height, recoil_speed_x the sideways
	/// push, and recoil_time the sine frequency, so the hop lasts until the sine turns negative.
	/// The totem cycle reuses recoil_time as its self-destruct countdown.
	/// </summary>
	public	float						recoil_time;
	public	float						recoil_start;
	public	float						rand_x;
	public	float						recoil_speed_x;
	public	float						recoil_speed_y;
	
	/// <summary>
	/// Id of the last strike that hit this person. endAttack skips any target whose last_pain
	/// equals the attacker's strike_id, so one swing hits each target once.
	/// </summary>
	public	int							last_pain		= -1;
	/// <summary>
	/// Shared counter that gives every attack a new strike_id; it wraps to 0 after passing 100000.
	/// </summary>
	public	static int					gl_strike_id;
	public	int							strike_id;
	
	/// <summary>
	/// Shared scrolling layer. Its speedX, scaled by player_speed, moves every non-player object
	/// each frame.
	/// </summary>
	public	static LayerAnimator		ground;
	
	/// <summary>
	/// Shared scroll multiplier. The player's cycle, recoil and victory code write it, and every
	/// cycle reads it.
	/// </summary>
	public	static float				player_speed		= 1.0f;
	/// <summary>
	/// Stop line given as an editor value. The same conversion as pos_x turns it into first_do_x,
	/// where ranged, summoning and dashing bots halt and act.
	/// </summary>
	public	float						edit_first_do_x		= 670f;
	public	float						first_do_x;
	
	/// <summary>
	/// walk_step_start delays the first step after startRun, and walk_snd_time spaces the later
	/// steps.
	/// </summary>
	public	AudioClip					walk_sound;
	public	float						walk_snd_time;
	public	float						walk_step_time;
	public	float						walk_step_start;

	/// <summary>
	/// pois_* describe the period damage this person deals with its attack effect: duration, tick
	/// interval and damage per tick. alt_pois_* are the same values for the alt_effect used by the
	/// jerk attack.
	/// </summary>
	public	float						pois_time			= 0f;
	public	float						pois_int			= 1f;
	public	int							pois_damage;
	
	public 	float						alt_pois_time		= 0f;
	public 	float						alt_pois_int		= 1f;
	public 	int							alt_pois_damage		= 0;
	
	/// <summary>
	/// Per-target period damage state keyed by effect object name: the live effect, the tick
	/// closure, the expiry time, the damage and the interval. The attacker's setPeriodDamage writes
	/// them through the target's fields.
	/// </summary>
	private	Dictionary<string, GameObject>	last_poison		= new Dictionary<string, GameObject>();
	private	Dictionary<string, AnyFnc_f>	l_pois_f		= new Dictionary<string, AnyFnc_f>();
	private	Dictionary<string, float>		l_pois_time		= new Dictionary<string, float>();
	private	Dictionary<string, int>			l_pois_damage	= new Dictionary<string, int>();
	private	Dictionary<string, float>		l_pois_int		= new Dictionary<string, float>();
	
	/// <summary>
	/// Values for the special jerk action: the damage and push applied on its hit, jerk_wait (a
	/// delay before the dash, or a standing pause for wizards, warlocks and rogues in simple mode),
	/// and jerk_speed (the dash speed). Hunters also use jerk_speed as their shot interval, and
	/// prizes pay out jerk_damage.
	/// </summary>
	public	int							jerk_damage			= 3;
	public	float						jerk_power			= 0.5f;
	public	float						jerk_wait;
	public	float						jerk_speed			= 8;
	/// <summary>
	/// Name of the current action, such as run, stay, stop, attack, pain, die, vict, summon, dance,
	/// med or rise. Many branches compare it, so each start method sets it before playing its
	/// group.
	/// </summary>
	public	string						anim_state			= string.Empty;
	/// <summary>
	/// Seconds left frozen. The player's cycle holds timeScale at 0 meanwhile and restores
	/// anim_speed when it runs out; bots are forced into stay.
	/// </summary>
	public	float						freezed				= 0f;
	
	public	int							stop1_anim_id;
	public	int							victory1_anim_id;
	
	public	SpinePerson					rip;
	public	bool						dead;
	public	float						wait_for_die;
	public	int							die1_anim_id;
	public	int							pain1_anim_id;
	public	int							summon_anim_id;
	public	int							dance_anim_id;
	public	int							stay1_anim_id;
	public	int							med1_anim_id;
	public	int							rise1_anim_id;
	public	int							run1_anim_id;
	public	int							attack1_anim_id;
	public	int							jerk_anim_id;
	
	/// <summary>
	/// Allows one combo count per attack. endAttack clears it after counting a hit, and startAttack
	/// and startJerk set it again.
	/// </summary>
	public	bool						combo_flag;
	/// <summary>
	/// Hit window. attack_time counts down from the animation's wait_event, and the window stays
	/// open until it falls below -attack_len. attack_x freezes fight_x at the start of the swing.
	/// </summary>
	private	bool						attack_flag;
	private	float						attack_time;
	private	float						attack_len;
	private	float						attack_x;
	/// <summary>
	/// The current shield timer closure in AnyFnc, kept so a new shieldON call can remove the old
	/// one.
	/// </summary>
	private	AnyFnc_f					shield_proceed;
	

	
	/// <summary>
	/// Per-frame routine chosen by initInGame, or set on a spawned rip object; LateUpdate calls it.
	/// </summary>
	private	runCycle_f					runCycle;
	
	/// <summary>
	/// healthEvent receives (health before, health after, damage) on every attackTo hit, and
	/// dieEvent receives the killer when health reaches zero. Strike and summon thresholds
	/// subscribe here and unsubscribe once they have fired.
	/// </summary>
	private	HealthEvent_f				healthEvent;
	private	DieEvent_f					dieEvent;
	/// <summary>
	/// Per-frame timer list, called with Time.time by the cycles. Shields, effects, slow and freeze
	/// combos, summon waits and walk sounds add themselves and remove themselves when done.
	/// Poison_F works the same way for period damage ticks.
	/// </summary>
	public	AnyFnc_f					AnyFnc;
	public	AnyFnc_f					Poison_F;
	
	/// <summary>
	/// The entry now playing. startAnim resets its wait_event and event_complited, and these drive
	/// hit timing.
	/// </summary>
	public	SpinePersonAnimation		anim_now;
	
	/// <summary>
	/// Pending delay closure set by startAnim and endAnim. Cycles call it with frame time
	/// multiplied by timeScale, and it clears itself once the delay has passed.
	/// </summary>
	public	waitF						wait_anim;
	public	float						wait_time;
	
	/// <summary>
	/// One-shot hooks. start_group_f runs when the first entry of a group starts, start_anim_f on
	/// each start, end_anim_f on each completion, and end_group_f after the last entry, where a
	/// true return stops the group from restarting. event_anim_f runs every frame once the entry's
	/// event time is reached.
	/// </summary>
	public	endAnimGroupF				start_group_f;
	public	endAnimGroupF				end_group_f;
	public	endAnimGroupF				start_anim_f;
	public	endAnimGroupF				end_anim_f;
	public	eventAnimF					event_anim_f;
	
	public	float						run_anim_speed;
	
	
	
	/// <summary>
	/// Player battle phases: to_battle while slowing down, in_battle while fighting, and
	/// out_of_battle for the frame that restores running speed after victory. Bots use in_battle to
	/// mean that they are in contact with the player.
	/// </summary>
	public	bool						in_battle;
	public	bool						to_battle;
	public	bool						out_of_battle;
	
	/// <summary>
	/// Set once a bot has finished its special opening (summon, shot, dash or shield); after that
	/// its cycle falls back to gameCycle melee.
	/// </summary>
	private	bool						as_simple;
	

	/// <summary>
	/// Index of the playing group; endAnimGroup uses it to restart the group.
	/// </summary>
	public	int							anim_group_id				= -1;

	/// <summary>
	/// Finds the slot named _slotName on bone _boneName and looks up its attachment in the default
	/// skin. It hides the attachment by zeroing all eight vertex offsets, which puts all four
	/// corners at the origin, or rebuilds the offsets from its size with UpdateOffset. If no such
	/// slot exists it logs an error and returns null.
	/// </summary>
	public static Spine.RegionAttachment setSpineImageActive(SkeletonAnimation _anim, string _boneName, string _slotName, bool _active, tk2dSpriteCollectionData _tk2d_atlas = null)
	{
		SkeletonDataAsset	skData		= _anim.skeletonDataAsset;
		Spine.SkeletonData	spSkeleton	= skData.GetSkeletonData(true);
		
		Spine.SlotData	slotData		= null;
		int				slotDataInd		= 0;
	
		// Both the bone name and the slot name must match here, whereas replaceSpineImage takes
		// the first slot found on the bone.
		for(int s=0;s<spSkeleton.Slots.Count;s++)
		{
			Spine.SlotData slot	= skData.GetSkeletonData(true).Slots[s];
			Spine.BoneData boneData	= slot.BoneData;

			if(boneData.Name == _boneName && slot.Name == _slotName)
			{
				slotData	= slot;
				slotDataInd	= s;
				break;
			}
		}
	
		if(slotData == null)
		{
			Debug.LogError("Error: bone with name '" + _boneName + "' not found!");
			return null;
		}
	
		Spine.Skin				skin			= spSkeleton.FindSkin("default");
		// The lookup uses the slot index and an attachment name equal to the slot name, so the
		// image must be named after its slot.
		Spine.RegionAttachment	att				= skin.GetAttachment(slotDataInd, slotData.Name) as Spine.RegionAttachment;

		if(_tk2d_atlas == null) 
		{
			_tk2d_atlas			= skData.spriteCollection;
		}
	
		if(!_active)
		{
			att.offset			= new float[8];
		}
		else
		{
			att.UpdateOffset();
		}
	
		return att;
	}
	
	/// <summary>
	/// Points the region attachment of the first slot on _boneName at a tk2d sprite. It copies the
	/// sprite's UV rectangle, pixel sizes and trim offsets, sets its material as the renderer
	/// object, and converts the given pixel position and size to skeleton units. If the sprite is
	/// missing it logs an error and returns the attachment unchanged.
	/// </summary>
	public static Spine.RegionAttachment replaceSpineImage(	SkeletonAnimation	_anim,
															string				_boneName,		string	_spriteName,
															tk2dSpriteCollectionData	_tk2d_atlas	= null,
															float						_x		= 0,	float	_y		= 0,
															float						_scaleX	= 1,	float	_scaleY	= 1,
															float						_rotation		= 0,
															float						_width			= 32,	float	_height	= 32)
	{
		SkeletonDataAsset		skData			= _anim.skeletonDataAsset;
		Spine.SkeletonData		spSkeleton		= skData.GetSkeletonData(true);

		Spine.SlotData			slotData		= null;
		int						slotDataInd		= 0;

		for(int s=0;s<spSkeleton.Slots.Count;s++)
		{
			Spine.SlotData slot	= skData.GetSkeletonData(true).Slots[s];
			Spine.BoneData boneData	= slot.BoneData;

			if(boneData.Name == _boneName)
			{
				slotData			= slot;
				slotDataInd			= s;
				break;
			}
		}

		if(slotData == null)
		{
			Debug.LogError("Error: bone with name '" + _boneName + "' not found!");
			return null;
		}

		Spine.Skin				skin			= spSkeleton.FindSkin("default");
		Spine.RegionAttachment	att				= skin.GetAttachment(slotDataInd, slotData.Name) as Spine.RegionAttachment;

		if(_tk2d_atlas == null) 
		{
			_tk2d_atlas			= skData.spriteCollection;
		}
		tk2dSpriteDefinition	def				= _tk2d_atlas.inst.GetSpriteDefinition(_spriteName);

		if(def == null)
		{
			Debug.LogError("Error: Cant change bone texture, sprite with name '" + _spriteName + "' not found!");
			return att;
		}

		// Bounding box of the sprite's UVs. pLT ends at the smallest u and v and pRB at the
		// largest; they start from the opposite corners so any real UV replaces them.
		Vector2 pLT	= Vector2.one;
		Vector2 pRB	= Vector2.zero;
		
		for(int i=0;i<def.uvs.Length;i++)
		{
			Vector2 uv	= def.uvs[i];
			pLT			= Vector2.Min(pLT, uv);
			pRB			= Vector2.Max(pRB, uv);
		}

		// tk2d stores some sprites rotated in the atlas. For those, the x bounds are swapped and
		// SetUVs is told that the region is rotated.
		bool flipXY = def.flipped == tk2dSpriteDefinition.FlipMode.Tk2d;
		if(flipXY)
		{
			float pSwap	= pLT.x;
			pLT.x		= pRB.x;
			pRB.x		= pSwap;
		}

		att.SetUVs(pLT.x, pRB.y, pRB.x, pLT.y, flipXY);
		
		// Pixel sizes are the bounds divided by the texel size. For example, a bounds width of
		// 0.64 with texelSize.x 0.01 gives 64.
		att.RegionOriginalWidth		= (int)(def.untrimmedBoundsData[1].x / def.texelSize.x);
		att.RegionOriginalHeight	= (int)(def.untrimmedBoundsData[1].y / def.texelSize.y);
		att.RegionWidth				= (int)(def.boundsData[1].x / def.texelSize.x);
		att.RegionHeight			= (int)(def.boundsData[1].y / def.texelSize.y);

		// Trim offset in pixels: the distance from the untrimmed left (or bottom) edge to the
		// trimmed one. Index [0] of the bounds data is treated as the centre and [1] as the size,
		// so centre - size/2 is the edge.
		float untrimmedLeft			= def.untrimmedBoundsData[0].x - def.untrimmedBoundsData[1].x / 2;
		float trimmedLeft			= def.boundsData[0].x - def.boundsData[1].x / 2;
		att.RegionOffsetX			= (int)((trimmedLeft - untrimmedLeft) / (def.texelSize.x));

		float untrimmedBottom		= def.untrimmedBoundsData[0].y - def.untrimmedBoundsData[1].y / 2;
		float trimmedBottom			= def.boundsData[0].y - def.boundsData[1].y / 2;
		att.RegionOffsetY			= (int)((trimmedBottom - untrimmedBottom) / (def.texelSize.y));

		att.RendererObject			= def.material;

		// Skeleton units per pixel. With invOrthoSize * halfTargetHeight = 100 and skData.scale =
		// 1 this is 0.01, so _x = 50 becomes 0.5 and the default width of 32 becomes 0.32.
		float unitsPerPixel			= 1 / (_tk2d_atlas.invOrthoSize * _tk2d_atlas.halfTargetHeight) * skData.scale;
		att.x						= _x * unitsPerPixel;
		att.y						= _y * unitsPerPixel;

		att.scaleX					= _scaleX;
		att.scaleY					= _scaleY;
		att.rotation				= _rotation;

		att.width					= _width * unitsPerPixel;
		att.height					= _height * unitsPerPixel;

		att.UpdateOffset();

		return att;
	}
	
	
	/// <summary>
	/// Resolves each group entry's anim_ind into the skeleton's Animation object. An entry whose
	/// index is past the end of the animation list is removed and logged, and a group left empty is
	/// removed too. After each removal the loop counters step back so no element is skipped. The
	/// *_anim_id fields are indices into anim_groups, so removing a group moves every later group
	/// down by one.
	/// </summary>
	public void updateAnimations()
	{
		need_update							= false;
		List<Spine.Animation>	anims		= spine_anim.skeleton.Data.Animations;
		int						count		= anims.Count;
		Dictionary<string,Spine.Animation>
								dict		= new Dictionary<string, Spine.Animation>();
		
		for(int i=0;i<count;i++)
		{
			dict.Add(anims[i].Name, anims[i]);
		}

		for(int a=anim_groups.Count, i=0;i<a;i++)
		{
			SpinePersonAnimGroup group	= anim_groups[i];
			int groupLen				= group.anim_list.Count;
			
			for(int j=0;j<groupLen;j++)
			{
				SpinePersonAnimation anim	= group.anim_list[j];
				
				if(anim.anim_ind < anims.Count)
				{
					anim.animation			= anims[anim.anim_ind];
				}
				else
				{
					// Step j back so the element that slid into this index is examined next.
					group.anim_list.RemoveAt(j);
					
					j--;
					groupLen--;
					
					Debug.LogError("Missing animation id [" + anim.anim_ind + "] from group ["+group.name+"] !");
				}
			}
			
			if(groupLen == 0)
			{
				anim_groups.RemoveAt(i);
				
				i--;
				a--;

				Debug.LogError("Group ["+group.name+"] is empty, group deleted !");
			}
		}
	}
	
	/// <summary>
	/// Brings the shadow in line with shadow_prefab: it creates one as a child when missing,
	/// destroys it when the prefab was cleared, and otherwise reattaches and repositions it. Then
	/// it destroys every existing effect instance and instantiates a fresh one for each
	/// light_prefabs entry, binding each to its named bone when the skeleton has that bone.
	/// </summary>
	public void initShadow()
	{
		if(shadow == null)
		{
			if(shadow_prefab != null)
			{
				shadow				= GameObject.Instantiate(shadow_prefab) as tk2dSprite;
				shadow.name			= name+"_SHADOW";
				shadow.transform.parent			= transform;
				shadow.transform.localPosition	= shadow_pos;
				shadow.transform.localScale		= shadow_scale;
			}
		}
		else
		{
			if(shadow_prefab == null)
			{
				DestroyImmediate(shadow.gameObject, false);
				shadow	= null;
			}
			else
			{
				shadow.transform.parent			= transform;
				shadow.transform.localPosition	= shadow_pos;
				shadow.transform.localScale		= shadow_scale;
			}
		}

		
		// Existing instances are destroyed first, so calling this again does not stack duplicate
		// effects.
		for(int ic=0;ic<light_prefabs.Count;ic++)
		{
			SpinePersonEffect eft	= light_prefabs[ic];
			if(eft != null && eft.light != null)
			{
				GameObject.DestroyImmediate(eft.light, false);
			}
		}

		bones						= spine_anim.skeleton.Bones;
		int count					= bones.Count;
		// Bone lookup by name. Dictionary.Add throws if two bones share a name.
		Dictionary<string,Bone>	named_bones	= new Dictionary<string, Bone>();
		for(int i=0;i<count;i++)
		{
			named_bones.Add(bones[i].Data.Name, bones[i]);
		}
		
		for(int ic=0;ic<light_prefabs.Count;ic++)
		{
			SpinePersonEffect	eft		= light_prefabs[ic];
			if(eft != null && eft.light_prefab != null)
			{
				GameObject			light_obj	= eft.light = GameObject.Instantiate(eft.light_prefab) as GameObject;
				light_obj.transform.parent	= transform;

				if(named_bones.ContainsKey(eft.bone_name))
				{
					eft.bone				= named_bones[eft.bone_name];
					eft.bone_id				= bones.IndexOf(eft.bone);
				}

				// The instance's own scale is recorded on the entry before its first update.
				eft.scale	= light_obj.transform.localScale;
				eft.update(transform);
			}
		}
	}


	/// <summary>
	/// Lets the dust object outlive this person by 3 seconds, and removes this object from the
	/// battle list so targeting and victory checks stop counting it.
	/// </summary>
	void OnDestroy()
	{
		if(dust != null)
		{
			GameObject.Destroy(dust.gameObject, 3);
		}
		
		if(GameLevel.battle_objects.Contains(gameObject))
		{
			GameLevel.battle_objects.Remove(gameObject);
		}
	}


	/// <summary>
	/// Swaps the player's weapon. It hides the old weapon image and its effect, shows the new ones,
	/// refreshes the combo limit and sword_id or molot_id by weapon type, recomputes strike stats
	/// and picks the weapon's attack animation. It does nothing when _id is already equipped unless
	/// _reset is true. effect_id values must already be filled in by resetWeapons.
	/// </summary>
	public void setWeapon(int _id, bool _reset = false)
	{
		if(weapon_id == _id && !_reset)
		{
			return;
		}
		
		if(weapons[weapon_id].effect_id >= 0)
		{
			light_prefabs[weapons[weapon_id].effect_id].light.SetActive(false);
		}
		
		setSpineImageActive(spine_anim, "sword_r", weapons[weapon_id].name, false);
		setSpineImageActive(spine_anim, "sword_r", weapons[_id].name, true);

		weapon_id	= _id;

		if(weapons[weapon_id].effect_id >= 0)
		{
			light_prefabs[weapons[weapon_id].effect_id].light.SetActive(true);
		}
		
		if(weapons[weapon_id].type == 0)
		{
			sw_combo_max	= weapons[weapon_id].combo_num;
			
			sword_id		= _id;
		}
		else
		{
			mol_combo_max	= weapons[weapon_id].combo_num;

			molot_id		= _id;
		}
		// setStrike reads weapons[weapon_id], so weapon_id has to be updated before this call.
		setStrike(strike_type);

		weapon_anim_id		= weapons[_id].anim_ind;
	}

	/// <summary>
	/// Sets damage, power, speed and attack group from strike _id plus the current weapon's base
	/// values, or from the strike alone when weapon_id is not a valid index. Example: weapon damage
	/// 2 with strike_damage 1 gives fight_damage 3.
	/// </summary>
	public void setStrike(int _id)
	{
		if(weapons.Count > weapon_id)
		{
			fight_damage	= weapons[weapon_id].damage + strikes[_id].strike_damage;
			fight_power		= weapons[weapon_id].power + strikes[_id].strike_power;
			
			
			fight_speed		= weapons[weapon_id].speed + strikes[_id].strike_speed;
	
			attack1_anim_id	= strikes[_id].strike_group_id;
		}
		else
		{
			fight_damage	= strikes[_id].strike_damage;
			fight_power		= strikes[_id].strike_power;
			
			fight_speed		= strikes[_id].strike_speed;
	
			attack1_anim_id	= strikes[_id].strike_group_id;
		}

		strike_type			= _id;
	}

	public List<Spine.Animation>	getAnimations()
	{
		return spine_anim.skeleton.Data.animations;
	}

	/// <summary>
	/// Hides every weapon image on the sword_r bone. It links each weapon to the first
	/// light_prefabs entry made from the same prefab, turns that effect off and stores the entry's
	/// index in effect_id. A weapon with no matching entry keeps its previous effect_id.
	/// </summary>
	public void resetWeapons()
	{
		for(int i=0;i<weapons.Count;i++)
		{
			setSpineImageActive(spine_anim, "sword_r", weapons[i].name, false);
			for(int al=0;al<light_prefabs.Count;al++)
			{
				if(light_prefabs[al].light_prefab == weapons[i].effect)
				{
					light_prefabs[al].z_free		= true;
					light_prefabs[al].light.SetActive(false);
					weapons[i].effect_id	= al;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Prepares the object for play. It clears all children, rebuilds the shadow and effects,
	/// spawns hidden dust, and then branches. The player is positioned, added to battle_objects and
	/// given playerCycle. Bots get a random vertical offset and depth, optional health-triggered
	/// strike switches, and a cycle chosen by logic_type. Bots read GameLevel.player.pos_y, so the
	/// player must be initialised first.
	/// </summary>
	public void initInGame()
	{
		self				= this;
		
		max_health			= health;
		
		// Every child is destroyed, including shadows and effects left from an earlier setup;
		// initShadow recreates them.
		while(transform.childCount > 0)
		{
			DestroyImmediate(transform.GetChild(0).gameObject, false);
		}
		
		
		initShadow();
		
		if(dust_prefab != null)
		{
			dust			= (GameObject.Instantiate(dust_prefab.gameObject) as GameObject).GetComponent<SpinePerson>();
			dust.name		= name+"_DUST";
			dust.transform.localScale	= transform.localScale;
			dust.gameObject.SetActive(false);
		}

		// The shadow's height is captured after creation; setPosition and playerCycle then hold
		// its local y at shadow_pos.y.
		if(shadow != null)
		{
			shadow_pos		= shadow.transform.localPosition;
			shadow_pos.z	= 0.1f;
		}

		last_pain			= -1;

		spine_anim			= GetComponent<SkeletonAnimation>();

		if(walk_sound != null)
		{
			walk_step_time	= walk_step_start + Time.time;
			
			// playWalkSound stays in AnyFnc for the object's whole life and plays only while
			// anim_state is run.
			AnyFnc			+= playWalkSound;
		}

		shield_cd			= shield_speed;
		med_cd				= med_speed;
		
		if(game_group == (int)BotGroups.player)
		{
			healthEvent			+= updateHealthBar;

			GameLevel.self.setLineBarState(this, health_bar, health / max_health, 7);

			resetWeapons();
			
			setSpineImageActive(spine_anim, "sword_r", weapons[weapon_id].name, true);
		
			if(weapons[weapon_id].effect_id >= 0)
			{
				light_prefabs[weapons[weapon_id].effect_id].light.SetActive(true);
			}
			
			sw_combo_max		= weapons[sword_id].combo_num;
			mol_combo_max		= weapons[molot_id].combo_num;
			weapon_anim_id		= weapons[weapon_id].anim_ind;

			setStrike(strike_type);

			run_anim_speed		= anim_speed;

			size_x				= body_rect.xMax;
			fight_size			= strike_rect.xMax;
			

			// Example: pos_x 670 gives (670 - 512) / 100 = 1.58, which is then multiplied by
			// screen_ratio.
			now_x				= pos_x = (-512f + pos_x) / 100f * GameLevel.screen_ratio;
			now_y				= pos_y = transform.position.y;
			pos_z				= transform.position.z;
			
			right_x				= now_x + size_x;
			fight_x				= now_x + fight_size;
			

			transform.position	= new Vector3(now_x, now_y, pos_z);

			GameLevel.battle_objects.Add(gameObject);
			
			startRun();
			
			runCycle			= playerCycle;
		}
		else
		{
			// Bots approach the player from the right, so their near edges are the rects' xMin
			// values.
			size_x				= body_rect.xMin;
			fight_size			= strike_rect.xMin;
			
			setStrike(strike_type);

			// A strike with strike_if 1 switches on after a share of health is lost. With health
			// 10 and strike_f_data 0.4, the closure counts down 4 points of damage, then calls
			// setStrike(i) and unsubscribes.
			for(int c=strikes.Count, i=0;i<c;i++)
			{
				StrikeData	strike	= strikes[i];
				if(strike.strike_if == 1)
				{
					float _health		= this.health * strike.strike_f_data;
					// A per-iteration copy of i, because the closure would otherwise see the loop
					// variable's final value.
					int	type_num		= i;
					
					HealthEvent_f	_health_f	= null;
					_health_f			= (_last_hp, _now_hp, _damage) => {
						_health			-= (_last_hp - _now_hp);
						if(_health <= 0)
						{
							setStrike(type_num);
							healthEvent	-= _health_f;
						}};
					healthEvent			+= _health_f;
				}
			}

			now_x				= pos_x		= (-512f + pos_x) / 100f * GameLevel.screen_ratio;

			// A random drop of 0.2 to 0.3 below the player's line. Twice the drop is added to
			// pos_z, lowering it by 0.4 to 0.6.
			float	def_down	= UnityEngine.Random.Range(-0.3f, -0.2f);
			
			now_y				= pos_y		= GameLevel.player.pos_y + def_down;
			// rand_x only shifts the drawn position in setPosition; hit tests use now_x.
			rand_x				= Random.Range(-0.3f, 0.05f);

			
			pos_z				+= def_down * 2;
			
			right_x				= now_x + size_x;
			fight_x				= now_x + fight_size;

			// The position is rounded to two decimals, as in setPosition.
			transform.position	= new Vector3(float.Parse((now_x + rand_x).ToString("0.##")), now_y, pos_z);
			
			
			
			// Prizes join the player's group and are held on the first run frame with animation
			// disabled until the player reaches them.
			if(logic_type == (int)BotLogic.BotType.Prize)
			{
				game_group			= (int)BotGroups.player;
				// Undo the random depth change and use a fixed offset of 0.1 instead.
				pos_z				-= def_down * 2;
				def_down			= 0.1f;
				now_y				= pos_y = GameLevel.player.pos_y + def_down;
				pos_z				+= def_down * 2;

				startRun();
				
				// One forced update poses the skeleton at the first run frame before the animation
				// component is switched off.
				spine_anim.UpdateSkeleton(0.1f);
				spine_anim.Update();
				spine_anim.enabled	= false;
				spine_anim.timeScale = 0;
				
				runCycle		= prizeCycle;
			}
			else if(logic_type == 2)
			{
				// A bot with pois_time set and a negative pois_damage turns its attack effect into
				// a combo weapon record. mol_combo_st is set equal to the raised mol_combo_max so
				// endAttack's combo threshold is already met, and attack_effect and pois_time are
				// cleared so endAttack does not also apply period damage.
				if(pois_time > 0 && pois_damage < 0)
				{
					combo_flag		= true;
					mol_combo_max++;
					mol_combo_st	= mol_combo_max;
					SpinePersonWeapon	combo_weapon	= new SpinePersonWeapon();
					combo_weapon.combo_pers1	= 1;
					combo_weapon.combo_pers2	= 0;
					combo_weapon.type		= 1;
					combo_weapon.combo_fx1	= attack_effect.gameObject;
					combo_weapon.combo_time1	= pois_time;
					combo_weapon.combo_dmg2	= 0;
					weapons.Add(combo_weapon);
					attack_effect			= null;
					pois_time				= 0;
				}
				GameLevel.battle_objects.Add(gameObject);

				startRun();
				
				runCycle		= simpleCycle;
			}
			else if(logic_type == 4)
			{
				GameLevel.battle_objects.Add(gameObject);

				// first_do_x uses the same conversion as pos_x.
				first_do_x		= (-512f + edit_first_do_x) / 100f * GameLevel.screen_ratio;

				startRun();
				
				runCycle		= jerkCycle;
			}
			else if(logic_type == 10)
			{
				GameLevel.battle_objects.Add(gameObject);

				first_do_x		= (-512f + edit_first_do_x) / 100f * GameLevel.screen_ratio;

				startRun();
				
				runCycle		= warlockCycle;
			}
			else if(logic_type == 6)
			{
				GameLevel.battle_objects.Add(gameObject);

				startRun();
				
				runCycle		= warriorCycle;
			}
			else if(logic_type == 7)
			{
				GameLevel.battle_objects.Add(gameObject);
				
				// Totems sit on a fixed offset of 0.01 instead of the random one, after the random
				// depth change is undone.
				pos_z			-= def_down * 2;
				def_down			= 0.01f;
				now_y				= pos_y = GameLevel.player.pos_y + def_down;
				pos_z				+= def_down * 2;
				
				startRun();
				
				// When the opening run group ends, the totem stays with fight_cd full, so
				// totemCycle fires its first shot straight away.
				end_group_f		= (_any_o) => {
					startStay();
					fight_cd		= fight_speed;
					return true;
				};
				
				setPosition();
				
				runCycle		= totemCycle;
			}
			else if(logic_type == 8)
			{
				GameLevel.battle_objects.Add(gameObject);

				first_do_x		= (-512f + edit_first_do_x) / 100f * GameLevel.screen_ratio;

				startRun();
				
				runCycle		= wizardCycle;
			}
			else if(logic_type == 11)
			{
				GameLevel.battle_objects.Add(gameObject);

				first_do_x		= (-512f + edit_first_do_x) / 100f * GameLevel.screen_ratio;

				startRun();
				
				runCycle		= rogueCycle;
			}
			else if(logic_type == 5 || logic_type == 9)
			{
				// Summon stages are armed only once the bot reaches first_do_x. Until then
				// _first_wait_f runs every frame and does nothing.
				GameLevel.battle_objects.Add(gameObject);
				
				first_do_x		= (-512f + edit_first_do_x) / 100f * GameLevel.screen_ratio;
				

				AnyFnc_f	_first_wait_f = null;
				
				_first_wait_f	= (_time_val1) => {
					
					if(now_x <= first_do_x)
					{
						AnyFnc			-= _first_wait_f;

						for(int c=summon.Count, i=0;i<c;i++)
						{
							SummonerData	_summ_data	= summon[i];
							
							// Links each stage to the next one; the last stage's next is left as
							// it was.
							if(i < c - 1)
							{
								_summ_data.next	= summon[i + 1];
							}
							
							// event_type 0: the stage fires event_time seconds after the stop line
							// is reached. The waiter pushes its deadline back by every frame spent
							// frozen at timeScale 0. It retries while a summon animation is
							// playing, because startSummon removes it only when the summon group
							// ends.
							if(_summ_data.event_type == 0)
							{
								float	_need_time		= Time.time + _summ_data.event_time;
								SpinePerson	_summoner	= this;
								AnyFnc_f	_wait_f	= null;
								
								_wait_f		= (_time_val) =>
								{
									bool	_summoner_gone	= _summoner == null || _summoner.dead;

									if(!_summoner_gone && _summoner.spine_anim.timeScale == 0)
									{
										_need_time	+= Time.deltaTime;
										return;
									}

									if(_need_time <= _time_val)
									{
										if(!_summoner_gone)
										{
											if(!_summ_data.complite)
											{
												if(anim_state != "summon")
												{
													startSummon(_summ_data, _wait_f);
												}
											}
											else
											{
												AnyFnc	-= _wait_f;
											}
										}
										else
										{
											AnyFnc	-= _wait_f;
										}
									}//if(_need_time)
								};
								AnyFnc				+= _wait_f;
							}
							else if(_summ_data.event_type == 1)
							{
								DieEvent_f	_die_f	= null;
								
								_die_f				= (_killer, _die_type) =>
								{
									if(!_summ_data.complite)
									{
										setSummon(_summ_data);
									}

									dieEvent			-= _die_f;
								};
								dieEvent			+= _die_f;
							}
							else if(_summ_data.event_type == 2)
							{
								float				_health = this.health * _summ_data.event_health;
								HealthEvent_f	_health_f = null;
								
								_health_f			= (_last_hp, _now_hp, _damage) =>
								{
									_health				-= _last_hp - _now_hp;
									if(_health <= 0)
									{
										if(!_summ_data.complite && _now_hp > 0)
										{
											startSummon(_summ_data);
										}
										
										healthEvent		-= _health_f;
									}//if(_health)
								};
								healthEvent			+= _health_f;
							}
						}//for(count)
					}
				};
				AnyFnc			+= _first_wait_f;
			
				
				
				startRun();
			
				if(logic_type == 5)
				{
					runCycle		= summonerCycle;
				}
				else if(logic_type == 9)
				{
					runCycle		= hunterCycle;
				}
			}
		}
	}

	/// <summary>
	/// Marks the stage complete and schedules each listed bot to spawn after its own summon_time,
	/// counted down on GameLevel.self.AnyFnc and paused while the summoner is frozen. If the stage
	/// has a next stage, each spawned bot is wired to start it, either through deaths (event_next
	/// 1) or through damage (event_next 2). It also sets fight_cd to 0 and, when to_battle is set,
	/// turns the summoner into a plain melee bot after to_battle_time.
	/// </summary>
	private void setSummon(SummonerData _summ_data)
	{
		SpinePerson			_summoner	= this;
		SummonerData		_next		= _summ_data.next;
		
		fight_cd					= 0;

		_summ_data.complite			= true;
		
		List<SpinePerson>	_sbots		= _summ_data.summoned;
		List<float>			_stimes		= _summ_data.summon_time;
		List<bool>			_sdies		= _summ_data.die_event;
		List<float>			_shealths	= _summ_data.health_event;
		
		bool				_custom		= _summ_data.custom_event;
		float				_custom_data= _summ_data.custom_data;

		// Total health to strip from the stage's bots for the non-custom event_next 2 case. The
		// loop fills it completely before any bot spawns, since spawning happens in later frames.
		float				_shared_health_pool	= 0;
		
		if(_summ_data.to_battle && !as_simple)
		{
			float		_battle_time	= Time.time + _summ_data.to_battle_time;
			
			AnyFnc_f	_to_battle_f	= null;
			
			_to_battle_f		= (_time_val) =>
			{
				if(_battle_time <= _time_val)
				{
					// The summoner's reach shrinks to its body, so it has to touch the player to
					// hit.
					strike_rect	= new Rect(body_rect);

					fight_size		= strike_rect.xMin;
					
					as_simple		= true;
					
					AnyFnc	-= _to_battle_f;
				}
			};
			AnyFnc			+= _to_battle_f;
		}

		int					c			= _sbots.Count;
		// count_event reaches the number of bots before anything spawns. In the custom event_next
		// 1 case it drops by one for each bot without a die event as it spawns, and by one for
		// each death of a flagged bot.
		int					count_event	= 0;
		
		for(int i=0;i<c;i++)
		{
			SpinePerson		_pers		= _sbots[i];
			float			_need_time	= _stimes[i];
			bool			_die		= _sdies[i];
			float			_health		= _pers.health		* _shealths[i];
			
			_shared_health_pool			+= _pers.health		* _custom_data;
			count_event++;
			GameLevel.AnyFnc_f		_wait_f		= null;

			_wait_f			= (_time_val) =>
			{
				bool	_summoner_gone	= _summoner == null || _summoner.dead;

				// The countdown is paused while the summoner is frozen.
				if(!_summoner_gone && _summoner.spine_anim.timeScale == 0)
				{
					return;
				}
				
				_need_time	= _need_time - Time.deltaTime;
				if(_need_time <= 0)
				{
					// No spawning once the level is both complete and done; the waiter stays
					// registered and returns early.
					if(GameLevel.level_complete && GameLevel.level_done)
					{
						return;
					}
					
					SpinePerson	_spawned	= GameLevel.spawnBot(_pers.gameObject, _summoner);

					if(_next != null)
					{
						if(_summ_data.event_next == 1)
						{
							// Custom event_next 1: only bots flagged in die_event are counted, and
							// the next stage starts when the count hits zero while the summoner
							// lives. Example: with three bots, two of them flagged, the unflagged
							// spawn drops the count to 2, and two deaths bring it to 0.
							if(_custom)
							{
								if(_die)
								{
									DieEvent_f		_die_f		= null;
									
									_die_f				= (_killer, _die_type) =>
									{
										count_event			-= 1;
										if(count_event == 0 && !_next.complite && _summoner != null && !_summoner.dead)
										{
											AnyFnc_f	_wait_f3	= null;

											// The next stage waits until no summon animation is
											// playing. startSummon receives this waiter so its end
											// callback can remove it. The same pattern repeats in
											// the branches below.
											_wait_f3		= (_time_val3) =>
											{
												bool		_summoner_gone	= _summoner == null || _summoner.dead;

												if(!_summoner_gone && _summoner.spine_anim.timeScale == 0)
												{
													return;
												}
												
												if(!_summoner_gone)
												{
													if(!_next.complite)
													{
														if(anim_state != "summon")
														{
															startSummon(_next, _wait_f3);
														}
													}
													else
													{
														_summoner.AnyFnc	-= _wait_f3;
													}
												}
												else
												{
													_summoner.AnyFnc	-= _wait_f3;
												}
											};
											_summoner.AnyFnc		+= _wait_f3;
										}
										_spawned.dieEvent		-= _die_f;
									};
									_spawned.dieEvent		+= _die_f;
								}
								else
								{
									count_event			-= 1;
								}
							}
							else
							{
								// Non-custom event_next 1: every spawn resets the shared counter
								// to custom_data, so the next stage starts after that many deaths
								// among this stage's bots, counted from the latest spawn. Example:
								// custom_data 2 needs two deaths after the last spawn.
								count_event				= (int)_custom_data;
								
								DieEvent_f		_die_f		= null;
								
								_die_f				= (_killer, _die_type) =>
								{
									count_event			-= 1;
									if(count_event == 0 && !_next.complite && _summoner != null)
									{
										AnyFnc_f	_wait_f3	= null;

										_wait_f3		= (_time_val3) =>
										{
											bool		_summoner_gone	= _summoner == null || _summoner.dead;

											if(!_summoner_gone && _summoner.spine_anim.timeScale == 0)
											{
												return;
											}
											
											if(!_summoner_gone)
											{
												if(!_next.complite)
												{
													if(anim_state != "summon")
													{
														startSummon(_next, _wait_f3);
													}
												}
												else
												{
													_summoner.AnyFnc	-= _wait_f3;
												}
											}
											else
											{
												_summoner.AnyFnc	-= _wait_f3;
											}
										};
										_summoner.AnyFnc		+= _wait_f3;
									}
									_spawned.dieEvent	-= _die_f;
								};
								_spawned.dieEvent	+= _die_f;
							}
						}
						else if(_summ_data.event_next == 2)
						{
							if(_custom)
							{
							
								HealthEvent_f	_health_f	= null;
								
								// Custom event_next 2: each bot has its own threshold of its
								// health times health_event. Crossing it lowers the counter by
								// one, and the next stage starts when every bot has crossed,
								// unless the crossing hit killed the bot.
								_health_f			= (_last_hp, _now_hp, _damage) =>
								{
									_health				-= _last_hp - _now_hp;
									if(_health <= 0)
									{
										count_event			-= 1;
										if(count_event == 0 && !_next.complite && _summoner != null && _now_hp > 0)
										{
											AnyFnc_f	_wait_f3		= null;

											_wait_f3		= (_time_val3) =>
											{
												bool		_summoner_gone	= _summoner == null || _summoner.dead;

												if(!_summoner_gone && _summoner.spine_anim.timeScale == 0)
												{
													return;
												}
												
												if(!_summoner_gone)
												{
													if(!_next.complite)
													{
														if(anim_state != "summon")
														{
															startSummon(_next, _wait_f3);
														}
													}
													else
													{
														_summoner.AnyFnc	-= _wait_f3;
													}
												}
												else
												{
													_summoner.AnyFnc	-= _wait_f3;
												}
											};
											_summoner.AnyFnc		+= _wait_f3;
										}
										_spawned.healthEvent		-= _health_f;
									}
								};
							
								_spawned.healthEvent		+= _health_f;
							}
							else
							{
								HealthEvent_f	_health_f	= null;
								
								// Non-custom event_next 2: damage to any of this stage's bots
								// drains the shared pool. Example: two bots of health 10 with
								// custom_data 0.5 make a pool of 10, so 10 total damage starts the
								// next stage.
								_health_f			= (_last_hp, _now_hp, _damage) =>
								{
									_shared_health_pool		-= _last_hp - _now_hp;
									if(_shared_health_pool <= 0)
									{
										if(!_next.complite && _summoner != null && _now_hp > 0)
										{
											AnyFnc_f	_wait_f3		= null;

											_wait_f3		= (_time_val3) =>
											{
												bool		_summoner_gone	= _summoner == null || _summoner.dead;

												if(!_summoner_gone && _summoner.spine_anim.timeScale == 0)
												{
													return;
												}
												
												if(!_summoner_gone)
												{
													if(!_next.complite)
													{
														if(anim_state != "summon")
														{
															startSummon(_next, _wait_f3);
														}
													}
													else
													{
														_summoner.AnyFnc	-= _wait_f3;
													}
												}
												else
												{
													_summoner.AnyFnc	-= _wait_f3;
												}
											};
											_summoner.AnyFnc		+= _wait_f3;
										}
										_spawned.healthEvent		-= _health_f;
									}
								};
							
								_spawned.healthEvent		+= _health_f;
							}
						}
					}
				
					// Each bot's spawn waiter removes itself once it has spawned.
					GameLevel.self.AnyFnc	-= _wait_f;
				}
			};
			GameLevel.self.AnyFnc			+= _wait_f;
		}
	}

	/// <summary>
	/// Replaces any running shield: the old timer is removed and, if its protection is still
	/// active, its visual is destroyed. A visual child is spawned when a prefab exists and _visible
	/// is true. Damage is multiplied by 1 - _factor until _shield_time passes. The closure also
	/// counts shield_cd up to shield_speed; with _cd_test, reaching it ends the shield early. A
	/// visible shield's closure stays registered after expiry and keeps counting.
	/// </summary>
	public void shieldON(float _shield_time, bool _visible = true, float _factor = 1, bool _cd_test = false)
	{
		if(shield_proceed != null)
		{
			if(shield_factor != 1)
			{
				if(shield != null)
				{
					Destroy(shield.gameObject);
				}

				shield_factor		= 1;
			}
			AnyFnc					-= shield_proceed;
			shield_proceed			= null;
		}

		if(shield_prefab != null && _visible)
		{
			shield		= (GameObject.Instantiate(shield_prefab.gameObject) as GameObject).GetComponent<SpinePerson>();
			shield.transform.parent		= transform;
			shield.transform.localPosition	= Vector3.zero;

			shield.startRun();
		}

		shield_factor		= 1 - _factor;

		float	_need_time	= Time.time + _shield_time;

		shield_proceed		= (_time_val) => {
			
			if(shield_factor != 1 && _need_time <= _time_val)
			{
				if(shield != null)
				{
					Destroy(shield.gameObject);
				}

				shield_factor		= 1;

				if(!_visible)
				{
					AnyFnc				-= shield_proceed;
					shield_proceed		= null;
				}
			}

			if(shield_cd < shield_speed)
			{
				shield_cd		+= Time.deltaTime;
			}

			if(_cd_test && shield_cd >= shield_speed)
			{
				if(shield_factor != 1)
				{
					if(shield != null)
					{
						Destroy(shield.gameObject);
					}

					shield_factor		= 1;
				}
				AnyFnc					-= shield_proceed;
				shield_proceed			= null;
			}
		};
		AnyFnc				+= shield_proceed;
	}
	
	void LateUpdate() 
	{
		// Objects whose runCycle was never set do nothing each frame.
		if(runCycle != null)
		{
			runCycle();
		}
	}

	/// <summary>
	/// Player frame. It runs timers and period damage, checks the hit window and animation events
	/// unless frozen, and plays out recoil hops. It also runs the battle state machine and
	/// cooldowns, and refreshes right_x, fight_x, the shadow and effects. The player's x does not
	/// change here; instead the world scrolls by player_speed, which this cycle controls.
	/// </summary>
	private void playerCycle()
	{
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}
		
		if(freezed <= 0)
		{
			checkAttackEvent();

			checkAnimEvent();
		}

		if(recoil_speed_y != 0)
		{
			// Example: after attackTo sets recoil_speed_y 1 and recoil_time 5, the sine turns
			// negative after pi/5, about 0.63 s, and the hop ends. While it lasts, player_speed is
			// -recoil_speed_x, so the world scrolls the other way.
			float	sinn		= Mathf.Sin((Time.time - recoil_start) * recoil_time);
			
			now_y				= pos_y + recoil_speed_y * sinn;

			player_speed		= -recoil_speed_x;

			if(now_y < pos_y)
			{
				recoil_speed_y	= 0;
				now_y			= pos_y;
				player_speed	= 0;

				if(anim_state == "pain")
				{
					if(!dead)
					{
						// Landing ends the battle when this is the only battle object left and
						// GameLevel.self.state_now is null; otherwise the player returns to stay.
						if(in_battle && GameLevel.battle_objects.Count == 1 && GameLevel.self.state_now == null)
						{
							endBattle();
						}
						else
						{
							startStay();
						}
					}
					else
					{
						startDie();
					}
				}
			}

			transform.position = new Vector3(now_x, now_y, pos_z);
		}
		else if(in_battle)
		{
			// Victory is checked only from stay, so a running attack animation finishes first.
			if(anim_state == "stay" && GameLevel.battle_objects.Count == 1 && GameLevel.self.state_now == null && !dead)
			{
				startVictory();
			}
		}
		else if(GameLevel.battle_objects.Count > 1 && !dead)
		{
			// Any other battle object starts the slow-down into battle.
			beginBattle();
		}

		
		if(freezed > 0)
		{
			spine_anim.timeScale = 0;
			freezed -= Time.deltaTime;
			if(freezed <= 0)
			{
				spine_anim.timeScale = anim_speed;
			}
		}

		if(fight_cd < fight_speed)
		{
			fight_cd += Time.deltaTime;
		}

		if(med_cd < med_speed)
		{
			med_cd += Time.deltaTime;
		}
		
		// Slows animation and scroll by 0.05 per frame, then switches to in_battle with the scroll
		// at 0. From anim_speed 1 this takes about twenty frames.
		if(to_battle && recoil_speed_y == 0) 
		{
			if(anim_speed > 0.05f) 
			{
				if(anim_state == "run") 
				{
					startStop();
				}

				anim_speed		-= 0.05f;
				
				if(!dead)
				{
					player_speed	= anim_speed;
				}
			}
			else
			{
				to_battle		= false;
				in_battle		= true;
				
				anim_speed		= 1;
				player_speed	= 0;
			}
		}
		else if(out_of_battle && recoil_speed_y == 0) 
		{
			out_of_battle			= false;
			in_battle				= false;

			anim_speed				= run_anim_speed;

			if(!dead)
			{
				player_speed			= run_anim_speed;
			}
		}

		right_x					= transform.position.x + size_x;
		fight_x					= transform.position.x + fight_size;

		if(shadow != null)
		{
			Vector3				pos		= shadow.transform.localPosition;
			pos.y						= shadow_pos.y;

			shadow.transform.localPosition	= pos;
		}

		for(int ic=0;ic<light_prefabs.Count;ic++)
		{
			light_prefabs[ic].update(transform);
		}
	}




	
	public void beginBattle() 
	{
		if(to_battle || in_battle)
		{
			return;
		}
		
		out_of_battle			= false;
		to_battle				= true;
	}

	/// <summary>
	/// Starts the victory group; its end callback resumes running and sets out_of_battle.
	/// </summary>
	public void endBattle() 
	{
		if(out_of_battle)
		{
			return;
		}

		in_battle				= false;

		startVictory();
	}








	/// <summary>
	/// Scrolls with the world and destroys the object once now_x passes -8.12 times screen_ratio.
	/// </summary>
	private void emptyCycle()
	{
		staticCycle();
		
		if(now_x <= -8.12f * GameLevel.screen_ratio)
		{
			GameObject.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Summoner bot. It advances timers and animation and walks until first_do_x. Then it stops
	/// there and scrolls with the world while its summon stages, armed in initInGame, act. After
	/// as_simple it behaves like a plain melee bot, and while the player is dead it only scrolls.
	/// </summary>
	private void summonerCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				// wait_anim runs in animation time, so the pending delays of a frozen bot stop
				// counting.
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		if(as_simple)
		{
			gameCycle();
			return;
		}

		if(now_x > first_do_x)
		{
			gameCycle();
		}
		else
		{
			// Clamps to the stop line in case the last step overshot it.
			if(now_x <= first_do_x)
			{
				now_x				= first_do_x;
			}
			if(anim_state == "run")
			{
				startStop();
			}
			staticCycle();
		}
	}

	/// <summary>
	/// Hunter bot. It behaves like the summoner up to first_do_x, then dances once and stays. Every
	/// jerk_speed seconds, scaled by speed_scale, it fires a jerk attack. The jerk's event either
	/// launches an ArrowBullet at the player, or deals jerk damage directly with alt_effect shown
	/// on both sides.
	/// </summary>
	private void hunterCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		if(as_simple)
		{
			gameCycle();
			return;
		}

		if(now_x > first_do_x)
		{
			gameCycle();
		}
		else
		{
			if(now_x <= first_do_x)
			{
				now_x				= first_do_x;
			}

			if(anim_state == "run")
			{
				startDance();
					
				end_group_f		= (_any_o) =>
				{
					end_group_f	= null;
					
					// When the first animations of the dance and stop groups differ, stay starts
					// once using the summon group.
					if(anim_groups[dance_anim_id].anim_list[0].anim_ind != anim_groups[stop1_anim_id].anim_list[0].anim_ind)
					{
						int	old			= stay1_anim_id;
						stay1_anim_id	= summon_anim_id;
						startStay();
						stay1_anim_id	= old;
					}
					else
					{
						startStay();
					}
					return true;
				};
			}
			else if(fight_cd < jerk_speed)
			{
				fight_cd	+= Time.deltaTime * speed_scale;
			}
			else if(fight_cd >= jerk_speed && anim_state == "stay")
			{
				fight_cd		= 0;
				
				startJerk();
				
				event_anim_f	= (_any_o) =>
				{
					event_anim_f	= null;
					
					if(GameLevel.player == null)
					{
						return;
					}

					// Ranged version: the arrow starts at the strike rect's left edge and is aimed
					// at the player's current now_x.
					if(alt_effect.GetComponent<ArrowBullet>() != null)
					{
						GameObject	_arrow_obj = GameObject.Instantiate(alt_effect.gameObject) as GameObject;
						ArrowBullet	_arrow = _arrow_obj.GetComponent<ArrowBullet>();
						Vector3		_shot_pos	= new Vector3(strike_rect.xMin + transform.position.x, strike_rect.center.y + transform.position.y, 2.5f);

						_arrow.now_x = _shot_pos.x;
						_arrow.now_y = _arrow.start_y = _shot_pos.y;

						_arrow.transform.position = _shot_pos;
						
						_arrow.shooter		= this;
						
						_arrow.end_x				= GameLevel.player.now_x;
						_arrow.distance				= _arrow.now_x - GameLevel.player.now_x;
					}
					else
					{
						SpinePersonEffect dmgEf	= damageEffect(this, alt_effect);
						dmgEf.pivot.x			= strike_rect.center.x;
						dmgEf.pivot.y			= strike_rect.center.y;

						attackTo(GameLevel.player, jerk_power, jerk_damage, null, this);
						damageEffect(GameLevel.player, alt_effect);
					}
				};
				
				end_group_f	= (_any_o) =>
				{
					end_group_f	= null;
					if(anim_groups[dance_anim_id].anim_list[0].anim_ind != anim_groups[stop1_anim_id].anim_list[0].anim_ind)
					{
						int	old			= stay1_anim_id;
						stay1_anim_id	= summon_anim_id;
						startStay();
						stay1_anim_id	= old;
					}
					else
					{
						startStay();
					}
					return true;
				};
			}
			staticCycle();
		}
	}
	
	/// <summary>
	/// Warrior bot. It approaches like a melee bot. Once its right_x is within 0.5 of the player's
	/// fight_x, it raises a visible shield absorbing shield_absorp for shield_time, provided none
	/// is present, and carries on as a simple bot.
	/// </summary>
	private void warriorCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		if(as_simple)
		{
			gameCycle();
			return;
		}

		gameCycle();
		
		if(right_x <= GameLevel.player.fight_x + 0.5f)
		{
			if(shield == null)
			{
				shield_cd			= 0;
				shieldON(shield_time, true, shield_absorp);
			}

			as_simple				= true;
		}
	}
	
	/// <summary>
	/// Wizard bot. It walks to first_do_x and casts one jerk, whose event launches a FireBall from
	/// the strike rect's centre and shrinks its reach to its body. The jerk ends in stay with
	/// as_simple set. In simple mode it stands still while jerk_wait counts down, then closes in
	/// for melee.
	/// </summary>
	private void wizardCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		if(as_simple)
		{
			if(jerk_wait > 0)
			{
				if(anim_state != "stay")
				{
					startStop();
				}

				jerk_wait	-= Time.deltaTime * spine_anim.timeScale;
				staticCycle();
			}
			else
			{
				gameCycle();
			}
			return;
		}

		if(now_x > first_do_x)
		{
			gameCycle();
		}
		else
		{
			if(anim_state == "run")
			{
				startStop();
			}

			
			// The cast starts once, because anim_state stays attack until the group ends in stay
			// with as_simple set.
			if(anim_state != "attack")
			{
				startJerk();
				
				event_anim_f				= (_any_o) =>
				{
					event_anim_f	= null;
					
					GameObject	_ball_obj = GameObject.Instantiate(alt_effect.gameObject) as GameObject;
					FireBall	_ball = _ball_obj.GetComponent<FireBall>();
					Vector3		_shot_pos	= new Vector3(strike_rect.center.x + transform.position.x, strike_rect.center.y + transform.position.y, 2.5f);

					_ball.now_x = _shot_pos.x;
					_ball.now_y = _shot_pos.y;

					_ball.transform.position = _shot_pos;
					
					_ball.shooter		= this;

					strike_rect = new Rect(body_rect);
					fight_size = strike_rect.xMin;
				};



				end_group_f					= (_any_o) =>
				{
					end_group_f	= null;
					
					startStay();
					as_simple			= true;
					
					return true;
				};
			}
			staticCycle();
		}
	}
	
	/// <summary>
	/// Starts or refreshes period damage on _target from this attacker's pois_* values, keyed by
	/// the effect object's name. A new or destroyed effect is instantiated and attached. A live one
	/// is reused, and its stored values are updated by the rule below. A tick closure is then
	/// registered on the target's Poison_F, replacing any earlier one with the same name.
	/// </summary>
	public void setPeriodDamage(SpinePerson _target, GameObject _effect_src)
	{
		string	_name				= _effect_src.name;

		GameObject	_effect			= null;
		SpinePersonEffect _pers_fx	= null;

		if(!_target.last_poison.ContainsKey(_name) || _target.last_poison[_name] == null)
		{
			_effect					= GameObject.Instantiate(_effect_src) as GameObject;

			_pers_fx				= new SpinePersonEffect();
			_pers_fx.light			= _effect;
			_pers_fx.pivot			= Vector3.zero;
			_pers_fx.pivot.z		= -1.5f;
			_pers_fx.z_free			= true;
			_pers_fx.rotation		= _effect_src.transform.rotation.eulerAngles;

			_target.light_prefabs.Add(_pers_fx);

			if(!_target.last_poison.ContainsKey(_name))
			{
				_target.last_poison.Add(_name, _effect);
				_target.l_pois_time.Add(_name, Time.time + pois_time);
				_target.l_pois_int.Add(_name, pois_int);
				_target.l_pois_damage.Add(_name, pois_damage);
			}
			else
			{
				_target.last_poison[_name]		= _effect;
				_target.l_pois_time[_name]		= Time.time + pois_time;
				_target.l_pois_int[_name]		= pois_int;
				_target.l_pois_damage[_name]	= pois_damage;
			}
		}
		else
		{
			_effect				= _target.last_poison[_name];
			_pers_fx			= _target.light_prefabs.Find((_fx) => _fx != null && _fx.light == _effect);

			// A new application refreshes the effect when its damage is at least the old damage.
			// Weaker damage replaces the old values only when it would last at least as long.
			// Example: old 3 per tick until t=10, and new 2 per tick for 5 s at t=4: 9 is less
			// than 10, so the old values stay.
			if(_target.l_pois_damage[_name] <= pois_damage)
			{
				_target.l_pois_time[_name]		= Time.time + pois_time;
				_target.l_pois_int[_name]		= pois_int;
				_target.l_pois_damage[_name]	= pois_damage;
			}
			else
			{
				if(_target.l_pois_time[_name] <= Time.time + pois_time)
				{
					_target.l_pois_time[_name]		= Time.time + pois_time;
					_target.l_pois_int[_name]		= pois_int;
					_target.l_pois_damage[_name]	= pois_damage;
				}
			}
		}
		
		float		_elapsed		= 0;
		
		AnyFnc_f	_pois_f		= null;
		
		// Tick closure. It removes itself when the effect was destroyed. When the stored expiry
		// passes it ends the effect: emission stops and the object is destroyed 2 s later. Every
		// stored interval it deals the stored damage with power -1, so there is no recoil or pain.
		// A kill starts die, or queues it behind a running pain group.
		_pois_f		= (float _time_val) =>
		{
			if(_target.last_poison[_name] == null)
			{
				_target.Poison_F		-= _pois_f;
				if(_target.light_prefabs.Contains(_pers_fx))
				{
					_target.light_prefabs.Remove(_pers_fx);
				}
			}
			else if(_target.l_pois_time[_name] <= _time_val)
			{
				_target.last_poison[_name].particleSystem.enableEmission	= false;
				_target.light_prefabs.Remove(_pers_fx);
				GameObject.Destroy(_effect, 2);

				_target.Poison_F		-= _pois_f;
			}
			
			_elapsed			+= Time.deltaTime;
			if(_elapsed >= _target.l_pois_int[_name])
			{
				if(_target != null && !GameLevel.level_done)	
				{
					attackTo(_target, -1, _target.l_pois_damage[_name], null, this);
					
					if(_target.dead)
					{
						if(_target.anim_state == "pain")
						{
							_target.end_group_f		= (_any_o) =>
							{
								_target.startDie();
								return true;
							};
						}
						else if(_target.anim_state != "die")
						{
							_target.startDie();
						}
					}
				}
				_elapsed				= 0;
			}
		};

		// One tick closure per effect name: a repeat application swaps the old closure out of
		// Poison_F.
		if(_target.l_pois_f.ContainsKey(_name))
		{
			_target.Poison_F			-= _target.l_pois_f[_name];
			_target.l_pois_f[_name]		= _pois_f;
		}
		else
		{
			_target.l_pois_f.Add(_name, _pois_f);
		}

		_target.Poison_F		+= _pois_f;
	}

	/// <summary>
	/// Deals _dmg to _target every _interval seconds until _time seconds from now, through the
	/// target's AnyFnc, with no recoil or pain. Example: _dmg 2, _time 3 and _interval 1 give about
	/// three ticks.
	/// </summary>
	public void simplePeriodDamage(SpinePerson _target, float _dmg, float _time, float _interval)
	{
		
		float		_elapsed	= 0;
		_time				+= Time.time;
		
		AnyFnc_f	_pois_f	= null;
		
		_pois_f		= (float _time_val) =>
		{
			_elapsed	+= Time.deltaTime;
			
			if(_time <= _time_val)
			{
				_target.AnyFnc		-= _pois_f;
			}
			
			if(_elapsed >= _interval)
			{
				if(_target != null && !GameLevel.level_done)	
				{
					attackTo(_target, -1, _dmg, null, this);
					
					if(_target.dead)
					{
						if(_target.anim_state == "pain")
						{
							_target.end_group_f		= (_any_o) =>
							{
								_target.startDie();
								return true;
							};
						}
						else if(_target.anim_state != "die")
						{
							_target.startDie();
						}
					}
				}
				_elapsed				= 0;
			}
		};
		_target.AnyFnc		+= _pois_f;
	}
	
	/// <summary>
	/// Warlock bot. At first_do_x it plays the jerk. When that group ends, it hits the player with
	/// jerk power and damage, starts period damage from alt_effect, stays and becomes simple. In
	/// simple mode jerk_wait is a standing pause, as for the wizard.
	/// </summary>
	private void warlockCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		if(as_simple)
		{
			if(jerk_wait > 0)
			{
				if(anim_state != "stay")
				{
					startStop();
				}

				jerk_wait	-= Time.deltaTime * spine_anim.timeScale;
				staticCycle();
			}
			else
			{
				gameCycle();
			}
			return;
		}

		if(now_x > first_do_x)
		{
			gameCycle();
		}
		else
		{
			
			if(anim_state == "run")
			{
				startStop();
			}

			
			if(anim_state != "attack")
			{
				startJerk();
			}
			
			// Replaces the stay callback that startJerk set, so the hit lands at the end of the
			// jerk group.
			end_group_f					= (_any_o) =>
			{
				end_group_f	= null;
				
				attackTo(GameLevel.player, jerk_power, jerk_damage, null, this);
				setPeriodDamage(GameLevel.player, alt_effect.gameObject);

				startStay();
				as_simple			= true;
				
				return true;
			};
			staticCycle();
		}
	}
	

	/// <summary>
	/// Rogue bot. At first_do_x it plays the jerk. The jerk's event spawns a spine_effect fog at
	/// its position, which destroys itself when its group ends, and the jerk's end hides the shadow
	/// and makes the bot simple. In simple mode jerk_wait counts down; then the rogue appears at
	/// the player's edge, dances, and attacks once with jerk_damage before its damage is restored.
	/// </summary>
	private void rogueCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		if(as_simple)
		{
			if(jerk_wait > 0)
			{
				jerk_wait			-= Time.deltaTime * spine_anim.timeScale;
				
				if(jerk_wait <= 0)
				{
					now_x				= GameLevel.player.right_x - size_x;
	
					startDance();
					
					end_group_f			= (_any_o) =>
					{
						end_group_f			= null;
						
						shadow.gameObject.SetActive(true);
						
						float			_dmg	= fight_damage;
						
						fight_damage	= jerk_damage;
						
						fight_cd				= 0;
						
						startAttack();
						
						// Forcing anim_state to dance keeps gameCycle from running during this
						// attack; the inner callback returns the rogue to stay.
						anim_state				= "dance";
	
						end_group_f				= (_any_o1) =>
						{
							end_group_f				= null;
							
							fight_damage			= _dmg;
							
							startStay();
							return true;
						};
						
						return true;
					};
				}
				
				staticCycle();
			}
			else if(anim_state != "dance")
			{
				gameCycle();
			}
			return;
		}

		if(now_x > first_do_x)
		{
			gameCycle();
		}
		else
		{

			if(anim_state != "attack")
			{
				startJerk();
				
				end_group_f				= (_any_o) =>
				{
					end_group_f	= null;
					
					shadow.gameObject.SetActive(false);
					as_simple				= true;
					return true;
				};

				event_anim_f				= (_any_o) =>
				{
					event_anim_f	= null;
					
					GameObject	_fog = GameObject.Instantiate(spine_effect.gameObject) as GameObject;
					SpinePerson	_fog_effect = _fog.GetComponent<SpinePerson>();
					Vector3		_dust_pos	= transform.position;
					_dust_pos.z				-= 1;
					_fog_effect.transform.position = _dust_pos;
	
					
					_fog_effect.startRun();
					_fog_effect.end_group_f		= (_any_o1) =>
					{
						_fog_effect.end_group_f = null;
						
						GameObject.Destroy(_fog);
						return true;
					};
				};
			}
			
			setPosition();
		}
	}
	
	/// <summary>
	/// Dasher bot. It stops at first_do_x, waits jerk_wait, then plays the jerk, and once the
	/// jerk's event time has passed it dashes left at jerk_speed. On reaching the player it applies
	/// one endAttack with jerk damage and power, plus alt effects when alt_pois_time is set, and
	/// becomes simple. Being hit into pain while waiting also makes it simple.
	/// </summary>
	private void jerkCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		if(as_simple)
		{
			gameCycle();
			return;
		}

		if(now_x > first_do_x)
		{
			gameCycle();
		}
		else
		{
			if(anim_state == "pain")
			{
				as_simple = true;
				return;
			}
			
			if(anim_state == "run")
			{
				startStop();
			}
			
			jerk_wait				-= Time.deltaTime * spine_anim.timeScale;
			if(jerk_wait <= 0)
			{
				if(anim_state != "attack")
				{
					startJerk();
				}
				
				attack_time			-= Time.deltaTime * spine_anim.timeScale;
				if(attack_flag && attack_time <= 0)
				{
					now_x				+= (-jerk_speed * speed_scale + ground.speedX * player_speed) * Time.smoothDeltaTime;

					right_x					= now_x + size_x;
					fight_x					= now_x + fight_size;

					if(right_x <= GameLevel.player.right_x)
					{
						float	_save_damage	= fight_damage;
						float	_save_power	= fight_power;
						
						fight_damage		= jerk_damage;
						fight_power			= jerk_power;

						// fight_x is placed where it would be after clamping to the player, so
						// endAttack's range test passes.
						fight_x				= GameLevel.player.right_x - size_x + fight_size;
						
						
						
						combo_flag			= false;
						attack_flag			= false;
						fight_cd			= 0;

						if(alt_pois_time > 0)
						{
							// An alt effect named Torch takes the period damage path: pois_time
							// and attack_effect are swapped in for this one endAttack call and
							// restored afterwards.
							if(alt_effect.name == "Torch")
							{
								float			_save_time		= pois_time;

								ParticleSystem	_save_attack	= attack_effect;

								pois_time		= alt_pois_time;
								attack_effect	= alt_effect;

								endAttack();
								
								pois_time		= _save_time;
								attack_effect	= _save_attack;
							}
							else
							{
								// Any other alt effect takes the combo path. The counters are set
								// so the threshold is met, and a temporary weapon record is
								// appended for this endAttack call; afterwards the max, the list
								// and combo_flag are restored.
								bool		_save_combo_flag= combo_flag;

								combo_flag			= true;
								mol_combo_max++;
								mol_combo_st		= mol_combo_max;

								SpinePersonWeapon	_wep				= new SpinePersonWeapon();

								_wep.combo_pers1		= 1;
								_wep.combo_pers2		= 0;
								_wep.type				= 1;
								_wep.combo_fx1			= alt_effect.gameObject;
								_wep.combo_time1		= alt_pois_time;
								_wep.combo_dmg2			= 0;

								int						_last_wep_id	= weapons.Count;
								weapons.Add(_wep);

								endAttack();
								
								mol_combo_max--;
								weapons.RemoveAt(_last_wep_id);

								combo_flag			= _save_combo_flag;
							}
						}
						else
						{
							endAttack();
						}

						as_simple			= true;
						
						fight_damage		= _save_damage;
						fight_power			= _save_power;
					}
				}
			}

			staticCycle();
		}
	}
	
	/// <summary>
	/// Totem. It fires a FireBall from attack_effect every fight_speed seconds, scaled by
	/// speed_scale, and otherwise stays put and scrolls with the world. Without a summoner it dies
	/// wait_for_die seconds after its first active frame. recoil_time is reused as that countdown:
	/// 0 means not started and -1 means finished. Nothing runs while its opening run group plays.
	/// </summary>
	private void totemCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}

		if(anim_state == "run")
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			if(summoner == null)
			{
				// Example: wait_for_die 5 sets recoil_time to 5 on the first frame, and the totem
				// dies about 5 s later. A wait_for_die of 0 leaves recoil_time at 0, so the
				// countdown never starts.
				if(recoil_time == 0)
				{
					recoil_time		= wait_for_die;
				}
				else if(recoil_time > 0)
				{
					recoil_time		-= Time.deltaTime;
					if(recoil_time <= 0)
					{
						dead		= true;
						recoil_time	= -1;
						startDie();
					}
				}
			}

			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}

			staticCycle();
			right_x				= now_x + size_x;
			
			if(fight_cd < fight_speed)
			{
				fight_cd += Time.deltaTime * speed_scale;
			}

			if(fight_cd >= fight_speed)
			{
				fight_cd = 0;
				
				startAttack();
				
				event_anim_f	= (_any_o) =>
				{
					event_anim_f	= null;
					
					GameObject	_ball_obj = GameObject.Instantiate(attack_effect.gameObject) as GameObject;
					FireBall	_ball = _ball_obj.GetComponent<FireBall>();
					Vector3		_shot_pos	= new Vector3(strike_rect.center.x + transform.position.x, strike_rect.center.y + transform.position.y, 2.5f);

					_ball.now_x = _shot_pos.x;
					_ball.now_y = _shot_pos.y;

					_ball.transform.position = _shot_pos;
					
					_ball.shooter		= this;
				};
				
				end_group_f				= (_any_o) =>
				{
					end_group_f	= null;
					startStay();
					return true;
				};
			}
		}
		else
		{
			if(anim_state != "die")
			{
				startDie();
			}
			staticCycle();
		}
	}
	
	
	/// <summary>
	/// Prize. It drifts in with the scroll with its animation stopped. Once now_x reaches 0 it is
	/// clamped to the player's edge and plays once while the player dances (when not in battle). At
	/// group end the player resumes running, and the prize is marked dead, removed from the battle
	/// list, pays out jerk_damage through GameLevel.getPrize and loses its shadow.
	/// </summary>
	private void prizeCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}

		staticCycle();

		if(!dead)
		{
			right_x				= now_x + size_x;
			
			if(now_x <= 0)
			{
				if(right_x <= GameLevel.player.right_x)
				{
					now_x			= GameLevel.player.right_x - size_x;
				}
				
				// spine_anim.enabled doubles as the triggered flag; it is switched off again when
				// the prize finishes.
				if(!spine_anim.enabled)
				{
					if(!GameLevel.player_dead && !GameLevel.player.in_battle)
					{
						player_speed	= 0;
						GameLevel.player.startDance();
					}
					
					spine_anim.enabled	= true;
					spine_anim.timeScale = 1;

					end_group_f		= (_any_o) =>
					{
						end_group_f		= null;
						
						if(!GameLevel.player_dead && !GameLevel.player.in_battle)
						{
							player_speed	= GameLevel.player.run_anim_speed;
							GameLevel.player.startRun();
						}
						
						dead				= true;
						spine_anim.enabled	= false;
						
						
						GameLevel.battle_objects.Remove(gameObject);
						
						GameLevel.getPrize(jerk_damage, false);
						
						Destroy(shadow.gameObject);
						
						return true;
					};
					
					Syletix.Sound.SoundTrack.PlaySound(init_sound, GameLevel.snd_fx_vol, 1.0f, 0f, 0);
				}
			}
		}
		else
		{
			// A dead prize is destroyed after scrolling past -8.12 times screen_ratio.
			if(now_x <= -8.12f * GameLevel.screen_ratio)
			{
				Destroy(gameObject);
			}
			
			return;
		}
	}
	
	/// <summary>
	/// Movement for bots that are not walking. They scroll with the world and play out any recoil
	/// hop, pushed by recoil_speed_x against the scroll. A dead bot that lands starts its die
	/// group.
	/// </summary>
	private void staticCycle()
	{
		if(recoil_speed_y != 0)
		{
			float	sinn	= Mathf.Sin((Time.time - recoil_start) * recoil_time);
			
			now_y			= pos_y + recoil_speed_y * sinn;
			
			// Example: with ground.speedX -4, recoil_speed_x 8 and player_speed 0, now_x grows by
			// 32 per second, pushing the bot right while the hop lasts.
			now_x			+= (-ground.speedX * recoil_speed_x + ground.speedX * player_speed) * Time.smoothDeltaTime;
			
			if(now_y < pos_y)
			{
				recoil_speed_y	= 0;
				now_y			= pos_y;
				
				if(dead && anim_state != "die")
				{
					startDie();
				}
			}
		}
		else
		{
			now_x			+= ground.speedX * player_speed * Time.smoothDeltaTime;
		}
		right_x					= now_x + size_x;
		setPosition();
	}
	
	/// <summary>
	/// Plain melee bot: timers and animation, then gameCycle.
	/// </summary>
	private void simpleCycle()
	{
		if(GameLevel.player_dead || GameLevel.player.dead)
		{
			staticCycle();
			return;
		}
		
		if(AnyFnc != null)
		{
			AnyFnc(Time.time);
		}
		
		if(Poison_F != null)
		{
			Poison_F(Time.time);
		}

		if(!dead)
		{
			checkAnimEvent();
			if(wait_anim != null)
			{
				wait_anim(Time.deltaTime * spine_anim.timeScale);
			}
		}
		else
		{
			staticCycle();
			return;
		}

		gameCycle();
	}
	
	/// <summary>
	/// Melee movement and contact. It plays recoil hops, where landing ends pain in stay or die;
	/// otherwise the bot runs left at speedX plus the scroll, or only scrolls when not running or
	/// in contact. Freezing forces stay. When right_x reaches the player's right_x, the bot is
	/// clamped there and either attacks (cooldown ready, in stay) or stops. If it falls behind
	/// while standing, it runs again.
	/// </summary>
	private void gameCycle()
	{
		if(recoil_speed_y != 0)
		{
			float	sinn	= Mathf.Sin((Time.time - recoil_start) * recoil_time);
			
			now_y			= pos_y + recoil_speed_y * sinn;
			
			now_x			+= (-ground.speedX * recoil_speed_x + ground.speedX * player_speed) * Time.smoothDeltaTime;
			
			if(now_y < pos_y)
			{
				recoil_speed_y	= 0;
				now_y			= pos_y;
				
				if(anim_state == "pain")
				{
					if(!dead)
					{
						startStay();
					}
					else
					{
						startDie();
					}
				}
			}
		}
		else
		{
			if(dead)
			{
				now_x				+= ground.speedX * player_speed * Time.smoothDeltaTime;
				setPosition();
				return;
			}
			
			if(!in_battle)
			{
				if(anim_state == "run")
				{
					// Example: speedX -4, speed_scale 1, ground.speedX -4 and player_speed 1 move
					// the bot 8 units per second to the left.
					now_x				+= (speedX * speed_scale + ground.speedX * player_speed) * Time.smoothDeltaTime;
				}
				else
				{
					now_x				+= ground.speedX * player_speed * Time.smoothDeltaTime;
				}
			}
			else
			{
				now_x				+= ground.speedX * player_speed * Time.smoothDeltaTime;
			}
		}

		if(freezed > 0)
		{
			freezed				-= Time.deltaTime;

			if(anim_state != "stay" && anim_state != "pain")
			{
				startStay();
				// Returning true stops the stay group from restarting, so the frozen bot holds its
				// last pose.
				end_group_f			= (_any_o) =>
				{
					end_group_f	= null;
					return true;
				};
			}
		}
		
		if(!dead)
		{
			right_x				= now_x + size_x;
			fight_x				= now_x + fight_size;

			
			if(fight_cd < fight_speed)
			{
				fight_cd += Time.deltaTime * speed_scale;
			}
			
			if(GameLevel.player.recoil_speed_y == 0)
			{
				if(right_x <= GameLevel.player.right_x)
				{
					now_x				= GameLevel.player.right_x - size_x;
					
					if(fight_cd >= fight_speed && anim_state == "stay")
					{
						fight_cd			= 0;
						startAttack();
						in_battle			= true;
					}
					else if(!in_battle)
					{
						startStop();
						in_battle			= true;
					}
				}
				else if(anim_state == "stay" && recoil_speed_y == 0)
				{
					startRun();
					in_battle			= false;
				}
			}
			else
			{
				// While the player is in a recoil hop, the bot is only kept from passing the
				// player's edge.
				if(right_x <= GameLevel.player.right_x)
				{
					now_x				= GameLevel.player.right_x - size_x;
				}
			}
		}
		
		
		
		setPosition();
	}
	
	/// <summary>
	/// Writes now_x plus rand_x, rounded to two decimals (1.236 becomes 1.24), together with now_y
	/// and pos_z to the transform. It then holds the shadow's local y at shadow_pos.y and moves
	/// every attached effect.
	/// </summary>
	private void setPosition()
	{
		transform.position = new Vector3(float.Parse((now_x + rand_x).ToString("0.##")), now_y, pos_z);
	
		if(shadow != null)
		{
			Vector3				pos		= shadow.transform.localPosition;
			pos.y						= shadow_pos.y;

			shadow.transform.localPosition	= pos;
		}

		
		for(int ic=0;ic<light_prefabs.Count;ic++)
		{
			light_prefabs[ic].update(transform);
		}
	}
	
	
	/// <summary>
	/// Plays the stop group, then stay. If dust exists, it restarts the dust's run group; the dust
	/// is moved to this person's current position and shown when its first animation starts, and
	/// hidden when its group ends.
	/// </summary>
	public void startStop()
	{
		event_anim_f		= null;
		end_anim_f			= null;
		start_group_f		= null;
		
		end_group_f			= (_any_o) =>
		{
			end_group_f			= null;
			startStay();
			return true;
		};

		anim_state			= "stop";
		startAnimGroup(stop1_anim_id);
				
		if(dust != null)
		{
			Vector3		_dust_pos	= transform.TransformPoint(Vector3.zero);

			dust.event_anim_f		= null;
			dust.end_anim_f			= null;
			
			dust.end_group_f		= (_any_o) =>
			{
				if(dust != null)
				{
					dust.end_group_f		= null;
					dust.gameObject.SetActive(false);
				}
				return true;
			};
			
			dust.start_group_f		= (_any_o) =>
			{
				if(dust != null)
				{
					dust.transform.position	= _dust_pos;
					dust.gameObject.SetActive(true);
					dust.start_group_f		= null;
				}
				return true;
			};
			
			dust.anim_state			= "run";
			dust.startAnimGroup(dust.run1_anim_id);
			// Advances the dust's skeleton once straight away.
			dust.spine_anim.Update();
		}
	}

	/// <summary>
	/// Plays victory. When it ends, the person runs again at anim_speed 0.05 with out_of_battle
	/// set, which the player cycle turns back into running speed on its next frame. If this is the
	/// player, it is the last battle object and the level is complete, the level-done screen is
	/// shown.
	/// </summary>
	public void startVictory()
	{
		event_anim_f		= null;
		end_anim_f			= null;
		start_group_f		= null;
		
		end_group_f			= (_any_o) =>
		{
			end_group_f			= null;
			
			startRun();
			anim_speed			= 0.05f;
			
			to_battle			= false;
			out_of_battle		= true;

			
			if(this == GameLevel.player && GameLevel.battle_objects.Count == 1 && !dead && GameLevel.level_complete)
			{
				GameLevel.showLevelDone();
			}
			
			return true;
		};

		anim_state				= "vict";
		startAnimGroup(victory1_anim_id);
	}

	
	/// <summary>
	/// Plays the die group, telling GameLevel.playerDie at once when this is the player. When the
	/// group ends, it spawns the rip prefab at this position running emptyCycle so it scrolls away,
	/// shows the loss window for the player, and destroys this object.
	/// </summary>
	public void startDie() 
	{
		if(this == GameLevel.player)
		{
			GameLevel.playerDie();
		}
		
		event_anim_f		= null;
		end_anim_f			= null;
		start_group_f		= null;
		
		end_group_f			= (_any_o) =>
		{
			end_group_f			= null;
			
			if(rip != null)
			{
				GameObject 		_rip_obj = GameObject.Instantiate(rip.gameObject) as GameObject;
				SpinePerson		_rip = _rip_obj.GetComponent<SpinePerson>();
	
				_rip.transform.position			= transform.position;
				
				_rip.startRun();
				_rip.end_group_f				= (_any_o1) =>
				{
					_rip.end_group_f = null;
					return true;
				};

				_rip.pos_x = _rip.now_x			= _rip.transform.position.x;
				_rip.pos_y = _rip.now_y			= _rip.transform.position.y + 0.2f;
				_rip.pos_z						= _rip.transform.position.z + 0.05f;

				_rip.runCycle					= _rip.emptyCycle;

			}

			if(this == GameLevel.player)
			{
				GameLevel.showLossWindow();
			}

			Destroy(gameObject);

			return true;
		};

		anim_state				= "die";
		startAnimGroup(die1_anim_id);
	}

	/// <summary>
	/// Plays pain once. The end callback stops the group, so the last pose holds until a cycle's
	/// recoil landing switches to stay or die.
	/// </summary>
	public void startPain() 
	{
		event_anim_f		= null;
		end_anim_f			= null;
		start_group_f		= null;

		end_group_f			= (_any_o) =>
		{
			end_group_f			= null;
			return true;
		};
		
		anim_state			= "pain";
		startAnimGroup(pain1_anim_id);
	}

	/// <summary>
	/// With no bots in the stage, this only schedules the switch to plain melee after
	/// to_battle_time and returns without animating. Otherwise it plays the summon group, and every
	/// bot except a hunter shows alt_effect at the strike rect's centre at the event. When the
	/// group ends, the stage's waiter is removed, setSummon spawns the bots, and the summoner
	/// returns to stay.
	/// </summary>
	public void startSummon(SummonerData _summ_data, AnyFnc_f _wait_summ_f = null) 
	{
		if(_summ_data.summoned.Count == 0)
		{
			float		_battle_time	= Time.time + _summ_data.to_battle_time;
			
			AnyFnc_f	_to_battle_f	= null;
			
			_to_battle_f		= (_time_val) =>
			{
				if(_battle_time <= _time_val)
				{
					strike_rect	= new Rect(body_rect);

					fight_size		= strike_rect.xMin;
					
					as_simple		= true;
					
					AnyFnc	-= _to_battle_f;
				}
			};
			AnyFnc			+= _to_battle_f;
			return;
		}
		else 
		{
			if(logic_type != 9)
			{
				event_anim_f			= (_any_o) =>
				{
					if(alt_effect != null)
					{
						SpinePersonEffect dmgEf	= damageEffect(this, alt_effect);
						dmgEf.pivot.x			= strike_rect.center.x;
						dmgEf.pivot.y			= strike_rect.center.y;
					}
					event_anim_f			= null;
				};
			}
			else
			{
				event_anim_f			= null;
			}

			end_anim_f				= null;
			start_group_f			= null;
			
			end_group_f				= (_any_o) =>
			{
				if(_wait_summ_f != null)
				{
					AnyFnc					-= _wait_summ_f;
				}
				end_group_f				= null;

				setSummon(_summ_data);

				// For that single start the summon group plays as stay with the stay group's
				// sound. Both values are put back straight after, which works because startAnim
				// plays the sound synchronously.
				if(anim_groups[dance_anim_id].anim_list[0].anim_ind != anim_groups[stop1_anim_id].anim_list[0].anim_ind)
				{
					int			old			= stay1_anim_id;
					stay1_anim_id			= summon_anim_id;
					AudioClip	_snd		= anim_groups[stay1_anim_id].anim_list[0].sound;
					anim_groups[stay1_anim_id].anim_list[0].sound				= anim_groups[old].anim_list[0].sound;
					startStay();
					anim_groups[stay1_anim_id].anim_list[0].sound				= _snd;
					stay1_anim_id				= old;
				}
				else
				{
					startStay();
				}
				return true;
			};
		}

		anim_state				= "summon";
		startAnimGroup(summon_anim_id);
	}

	/// <summary>
	/// Dance loops: with end_group_f null, endAnimGroup restarts the group until another start
	/// method replaces it.
	/// </summary>
	public void startDance() 
	{
		event_anim_f		= null;
		end_anim_f			= null;
		
		end_group_f			= null;
		start_group_f		= null;

		anim_state			= "dance";
		startAnimGroup(dance_anim_id);
	}
	
	/// <summary>
	/// Stay loops the same way.
	/// </summary>
	public void startStay() 
	{
		event_anim_f		= null;
		end_anim_f			= null;
		
		end_group_f			= null;
		start_group_f		= null;
		
		anim_state			= "stay";
		startAnimGroup(stay1_anim_id);
	}

	/// <summary>
	/// Plays med once and then returns to stay.
	/// </summary>
	public void startMed() 
	{
		event_anim_f		= null;
		end_anim_f			= null;

		end_group_f			= (_any_o) =>
		{
			end_group_f			= null;
			startStay();
			return true;
		};

		start_group_f		= null;
		
		anim_state			= "med";
		startAnimGroup(med1_anim_id);
	}

	public void startRise() 
	{
		event_anim_f		= null;
		end_anim_f			= null;
		
		end_group_f			= null;
		start_group_f		= null;
		
		anim_state			= "rise";
		startAnimGroup(rise1_anim_id);
	}
	
	/// <summary>
	/// Loops the run group and resets the first walk step to walk_step_start seconds from now.
	/// </summary>
	public void startRun() 
	{
		walk_step_time		= Time.time + walk_step_start;

		event_anim_f		= null;
		end_anim_f			= null;
		
		end_group_f			= null;
		start_group_f		= null;
		
		anim_state			= "run";
		startAnimGroup(run1_anim_id);
	}
	
	/// <summary>
	/// Gives the swing a new strike id and plays the attack group. It ends in stay, or in victory
	/// when this is the last battle object and no level state is active. For bots, endAttack is
	/// added to event_anim_f, so it runs on every frame of the event window. For the player,
	/// attack_flag and attack_time track the window instead, copied from the new entry's timing
	/// after startAnimGroup.
	/// </summary>
	public void startAttack()
	{
		strike_id		= gl_strike_id;
		gl_strike_id++;
		if(gl_strike_id > 100000)
		{
			gl_strike_id	= 0;
		}
		
		if(game_group != (int)BotGroups.player)
		{
			event_anim_f		+= endAttack;
		}
		else
		{
			event_anim_f		= null;
		}
		end_anim_f			= null;
		start_group_f		= null;
		
		end_group_f			= (_any_o) =>
		{
			end_group_f			= null;
			if(GameLevel.battle_objects.Count == 1 && GameLevel.self.state_now == null)
			{
				endBattle();
			}
			else
			{
				startStay();
			}
			return true;
		};

		anim_state				= "attack";
		startAnimGroup(attack1_anim_id);
		
		if(game_group == (int)BotGroups.player)
		{
			attack_flag	= true;
			combo_flag	= true;
			attack_time	= anim_now.wait_event;
			attack_len	= anim_now.event_len;
			attack_x	= fight_x;
		}
	}
	
	
	/// <summary>
	/// _anim_only replays the animation without a new strike id or hit window. It is used to show a
	/// strike that must not hit again.
	/// </summary>
	public void startJerk(bool _anim_only = false)
	{
		if(!_anim_only)
		{
			strike_id		= gl_strike_id;
			gl_strike_id++;
			if(gl_strike_id > 100000)
			{
				gl_strike_id	= 0;
			}
		}
		event_anim_f		= null;
		end_anim_f			= null;
		start_group_f		= null;
		
		end_group_f			= (_any_o) =>
		{
			end_group_f	= null;
			startStay();
			return true;
		};
		
		anim_state				= "attack";
		startAnimGroup(jerk_anim_id);
		
		if(!_anim_only)
		{
			attack_flag	= true;
			combo_flag	= true;
			attack_time	= anim_now.wait_event;
			attack_len	= anim_now.event_len;
			attack_x	= fight_x;
		}
	}
	
	/// <summary>
	/// Counts the current entry's event time down in animation time. From the moment it reaches
	/// zero, event_anim_f is called every frame until it clears itself. After event_len more
	/// seconds the entry is marked complete, which closes the hit window in endAttack. Example:
	/// time_event 0.3 and event_len 0.2 give a window from 0.3 to 0.5 s.
	/// </summary>
	public void checkAnimEvent()
	{
		anim_now.wait_event	-= Time.deltaTime * spine_anim.timeScale;
		
		if(anim_now.wait_event <= 0)
		{
			if(event_anim_f != null)
			{
				event_anim_f(null);
			}
			
			if(anim_now.wait_event <= -anim_now.event_len)
			{
				anim_now.event_complited	= true;
			}
		}
	}
	
	/// <summary>
	/// The player's hit window: once attack_time reaches zero, endAttack runs every frame until
	/// attack_time falls below -attack_len. The last_pain check keeps repeated calls from hitting a
	/// target twice.
	/// </summary>
	public void checkAttackEvent()
	{
		attack_time	-= Time.deltaTime * spine_anim.timeScale;
		if(attack_flag && attack_time <= 0)
		{
			endAttack();

			if(attack_time <= -attack_len)
			{
				attack_flag	= false;
			}
		}
	}
	
	/// <summary>
	/// Resolves one frame of an attack. It collects enemies in range from battle_objects, chooses
	/// one main target, adds any extra targets passed in, and hits them through attackTo. Enemy
	/// FireBalls that are close are exploded. If the attack hit and combo_flag is set, it then
	/// advances or fires the weapon combo on hit_minor.
	/// </summary>
	public void endAttack(object _any_params = null)
	{
		List<GameObject>	battle_objs		= GameLevel.battle_objects;

		// Slot 0 holds the single best target in range and starts empty; dashers in their opening
		// are appended after it.
		List<SpinePerson>	hit_prior		= new List<SpinePerson>();
		hit_prior.Add(null);
		
		List<SpinePerson>	hit_minor		= new List<SpinePerson>();
		bool				apply			= false;
		
		

		for(int c=battle_objs.Count, i=0;i<c;i++)
		{
			SpinePerson	_pers		= battle_objs[i].GetComponent<SpinePerson>();
			
			if(_pers == null)
			{
				FireBall	_ball		= battle_objs[i].GetComponent<FireBall>();
				
				// An object without SpinePerson is treated as a FireBall; an enemy one within 2
				// units is exploded.
				if(game_group != _ball.game_group && Mathf.Abs(now_x - _ball.now_x) < 2f)
				{
					_ball.explode();
				}
				continue;
			}

			float			_who_right	= 0;
			bool			_skip		= false;
			bool			_is_enemy	= false;
			
			if(_pers != null)
			{
				
				_who_right				= _pers.right_x;
				
				_is_enemy				= game_group != _pers.game_group;

				if(_is_enemy)
				{
					// hit_minor is a rough nearest-first list of every enemy, each inserted at ten
					// times its distance or appended when that slot is past the end. Example: A at
					// 0.05 gives slot 0 and is appended; B at 0.02 also gives slot 0 and is
					// inserted ahead of A.
					int		_dist_slot	= (int)(Mathf.Abs(_pers.now_x - now_x) * 10f);
					if(_dist_slot >= hit_minor.Count)
					{
						hit_minor.Add(_pers);
					}
					else
					{
						hit_minor.Insert(_dist_slot, _pers);
					}
				}

				// After the window has already hit, only dashers still in their opening are
				// considered, and they go straight into the target list.
				if(anim_now.event_complited)
				{
					if(_pers.logic_type == 4 && !_pers.as_simple)
					{
						_skip		= true;
					}
					else
					{
						continue;
					}
				}
			}

			if(_pers.last_pain == strike_id)
			{
				continue;
			}

			if(game_group != (int)BotGroups.player)
			{
				// Range test: the target's right edge minus this attacker's reach must be at most
				// 0.03. The player uses the reach from the start of the swing, and gets one more
				// unit of reach while in pain.
				_who_right			-= fight_x;
			}
			else
			{
				_who_right			-= attack_x;

				if(anim_state == "pain")
				{
					_who_right			--;
				}
			}
			
			if(_is_enemy && _who_right <= 0.03f)
			{
				if(_skip)
				{
					hit_prior.Add(_pers);
					continue;
				}

				// Among enemies in range, the one with higher fight_damage wins, and on equal
				// damage the one with less health wins. The winner moves to the front of
				// hit_minor.
				if(hit_prior[0] == null)
				{
					hit_prior[0]	= _pers;

					int	_id_p		= hit_minor.IndexOf(_pers);
					hit_minor.RemoveAt(_id_p);
					hit_minor.Insert(0, _pers);
				}
				else
				{
					if(hit_prior[0].fight_damage == _pers.fight_damage)
					{
						if(hit_prior[0].health > _pers.health)
						{
							hit_prior[0]	= _pers;

							int	_id_p		= hit_minor.IndexOf(_pers);
							hit_minor.RemoveAt(_id_p);
							hit_minor.Insert(0, _pers);
						}
					}
					else if(hit_prior[0].fight_damage < _pers.fight_damage)
					{
						hit_prior[0]	= _pers;

						int	_id_p		= hit_minor.IndexOf(_pers);
						hit_minor.RemoveAt(_id_p);
						hit_minor.Insert(0, _pers);
					}
				}
			}
		}

		
		// Extra targets passed as a SpinePerson array are hit as well, each once.
		if(_any_params != null)
		{
			SpinePerson[]	adding_pers	= _any_params as SpinePerson[];

			if(adding_pers != null)
			{
				int		len			= adding_pers.Length;
				for(int i=0;i<len;i++)
				{
					if(!hit_prior.Contains(adding_pers[i]))
					{
						hit_prior.Add(adding_pers[i]);
					}
				}
			}
		}

		
		
		for(int c=hit_prior.Count, i=0;i<c;i++)
		{
			SpinePerson _target = hit_prior[i];
			
			if(_target != null)
			{
				apply				= true;
				
				// A bot's hit closes its own window. It skips a target whose own hit window is
				// open, so targets that are mid-swing are not hit.
				if(game_group != (int)BotGroups.player)
				{
					anim_now.event_complited	= true;
					attack_flag					= false;

					if(_target.attack_flag && _target.attack_time <= 0)
					{
						continue;
					}
				}
				else
				{
					// The player's hit resets the target's cooldown and cancels its hit window.
					anim_now.event_complited	= true;
					_target.fight_cd			= 0;
					_target.attack_flag			= false;
				}
				
				_target.last_pain	= strike_id;

				// With pois_time set, the hit also starts period damage from attack_effect, and no
				// impact effect is passed to attackTo.
				if(pois_time > 0)
				{
					setPeriodDamage(_target, attack_effect.gameObject);

					attackTo(_target, fight_power, fight_damage, null, this);
				}
				else
				{
					attackTo(_target, fight_power, fight_damage, attack_effect, this);
				}
			}
		}


		// Combo counting. Type 0 weapons use the sw_* counters and apply period damage and direct
		// damage. Other types use the mol_* counters and apply slow (timeScale 0.25) and freeze
		// (timeScale 0). When the counter has already reached its max, the combo fires and the
		// counter resets; otherwise a hitting attack raises the counter.
		if(weapons.Count > 0 && combo_flag)
		{
			SpinePersonWeapon	_current_wep		= weapons[weapon_id];
			
			if(_current_wep.type == 0)
			{
				if(sw_combo_max >= 0)
				{
					if(sw_combo_st >= sw_combo_max)
					{
						sw_combo_st			= 0;
						
						for(int i=0, c=hit_minor.Count;i<c;i++)
						{
							SpinePerson _pers = hit_minor[i];
							
							if(_pers == this)
							{
								continue;
							}
							
							// The first combo_pers1 entries of hit_minor get period damage and the
							// effect, and the first combo_pers2 entries get combo_dmg2 at once.
							if(i < _current_wep.combo_pers1)
							{
								simplePeriodDamage(_pers, _current_wep.combo_dmg1, _current_wep.combo_time1, _current_wep.combo_int1);
								attackTo(_pers, -1, 0, _current_wep.combo_fx1.particleSystem, this);
							}
							
							if(i < _current_wep.combo_pers2)
							{
								attackTo(_pers, -1, _current_wep.combo_dmg2, null, this);

								if(_pers.dead)
								{
									if(_pers.anim_state == "pain")
									{
										_pers.end_group_f		= (_any_o) =>
										{
											_pers.startDie();
											return true;
										};
									}
									else if(_pers.anim_state != "die")
									{
										_pers.startDie();
									}
								}
								damageEffect(_pers, _current_wep.combo_fx2.particleSystem);
							}
						}
					}
					else if(apply)
					{
						sw_combo_st++;

						combo_flag	= false;
					}
					GameLevel.self.drawPlayerSw();
				}
			}
			else
			{
				if(mol_combo_max >= 0)
				{
					if(mol_combo_st >= mol_combo_max)
					{
						mol_combo_st			= 0;
						
						for(int i=0, c=hit_minor.Count;i<c;i++)
						{
							SpinePerson _pers = hit_minor[i];

							if(_pers == this)
							{
								continue;
							}

							if(i < _current_wep.combo_pers1)
							{
								// Slow effect: the closure re-applies 0.25 every frame and lifts
								// it after combo_time1 + combo_dmg2 seconds or when the target
								// dies.
								GameObject	_eff		= GameObject.Instantiate(_current_wep.combo_fx1.gameObject) as GameObject;
								SpinePersonEffect	_pers_fx	= SpinePerson.addEffect(_pers, _eff);
								
								_pers_fx.pivot				= Vector3.zero;
								_pers_fx.pivot.z			= -0.5f;
								_pers_fx.z_free				= true;
								_pers_fx.rotation			= _current_wep.combo_fx1.transform.rotation.eulerAngles;

								_pers.speed_scale			= 0.25f;
								_pers.spine_anim.timeScale	= 0.25f;

								float		_time		= Time.time + _current_wep.combo_time1 + _current_wep.combo_dmg2;

								AnyFnc_f	_slow_f	= null;
								
								_slow_f		= (float _time_val) =>
								{
									_pers.speed_scale			= 0.25f;
									_pers.spine_anim.timeScale	= 0.25f;
									
									if(_time <= _time_val || _pers.dead)
									{
										_pers.AnyFnc		-= _slow_f;
										
										_pers.spine_anim.timeScale	= _pers.anim_speed;
										_pers.speed_scale			= 1f;

										GameObject.Destroy(_pers_fx.light);
										
										if(_pers.light_prefabs.Contains(_pers_fx))
										{
											_pers.light_prefabs.Remove(_pers_fx);
										}

									}
								};
								
								_pers.AnyFnc		+= _slow_f;
							}
							
							if(i < _current_wep.combo_pers2)
							{
								GameObject	_eff		= GameObject.Instantiate(_current_wep.combo_fx2.gameObject) as GameObject;
								SpinePersonEffect	_pers_fx	= SpinePerson.addEffect(_pers, _eff);
								
								Rect rc						= _pers.fx_rect;
								
								Sprite	spr			= null;
								
								// The freeze sprite is chosen by the shape of fx_rect (the ice2
								// child for wide rects, ice1 otherwise) and scaled to cover
								// fx_rect.
								if(rc.width > rc.height)
								{
									(_eff.transform.Find("ice1")).gameObject.SetActive(false);
			
									spr				= ((_eff.transform.Find("ice2")).GetComponent(typeof(SpriteRenderer)) as SpriteRenderer).sprite;
								}
								else
								{
									(_eff.transform.Find("ice2")).gameObject.SetActive(false);

									spr				= ((_eff.transform.Find("ice1")).GetComponent(typeof(SpriteRenderer)) as SpriteRenderer).sprite;
								}
								
								Vector3 sSize				= spr.bounds.size;
								Vector2 rcc					= rc.center;
								
								_pers_fx.to_scale			= new Vector3(rc.width / sSize.x, rc.height / sSize.y, 1);
								_pers_fx.pivot				= new Vector3(rcc.x, rc.yMin, -0.5f);
								_pers_fx.z_free				= true;
								_pers_fx.rotation			= _current_wep.combo_fx2.transform.rotation.eulerAngles;

								// The target is put into stay and updated once, so it freezes in
								// that pose; the freeze lasts combo_dmg2 seconds.
								_pers.startStay();
								_pers.spine_anim.SendMessage("Update");

								_pers.speed_scale			= 0;
								_pers.spine_anim.timeScale	= 0;

								float		_time		= Time.time + _current_wep.combo_dmg2;

								AnyFnc_f	_freeze_f	= null;
								
								_freeze_f		= (float _time_val) =>
								{
									_pers.speed_scale			= 0f;
									_pers.spine_anim.timeScale	= 0f;

									if(_time <= _time_val || _pers.dead)
									{
										_pers.AnyFnc		-= _freeze_f;
										
										_pers.spine_anim.timeScale	= _pers.anim_speed;
										_pers.speed_scale			= _pers.anim_speed;

										GameObject.Destroy(_pers_fx.light);
										
										if(_pers.light_prefabs.Contains(_pers_fx))
										{
											_pers.light_prefabs.Remove(_pers_fx);
										}

										if(_pers.anim_state == "med")
										{
											_pers.startStay();
										}
									}
								};
								
								_pers.AnyFnc		+= _freeze_f;
							}
						}
					}
					else if(apply)
					{
						mol_combo_st++;

						combo_flag	= false;
					}
					GameLevel.self.drawPlayerMol();
				}
			}

			
		}
	}
	
	/// <summary>
	/// Coroutine that re-enables the component after _time seconds if the object still exists.
	/// </summary>
	public static IEnumerator WaitEnable(SpinePerson _pers, float _time)
	{
	    yield return new WaitForSeconds(_time);
		if(_pers != null)
		{
			_pers.enabled	= true;
		}
	}
	
	/// <summary>
	/// Applies one hit. A non-negative _fight_power starts a recoil hop unless a stronger one is
	/// running, and then damage scaled by shield_factor is subtracted. On a kill, health is clamped
	/// to 0, health and death events fire, attached effects and the shield are destroyed, the
	/// target leaves battle_objects and is marked dead, and the method returns true. Otherwise the
	/// impact effect and health event run and the target goes into pain, except a player that is
	/// attacking or while the player is in med.
	/// </summary>
	public static bool attackTo(SpinePerson _pers, float _fight_power, float _fight_damage, ParticleSystem _attack_effect = null, SpinePerson _who = null)
	{
		if(_fight_power >= 0)
		{
			// Example: power 1 with pain_power 1.5 gives recoil_speed_y 1.5, recoil_speed_x 12 and
			// recoil_time 5 / 1.5, about 3.33, so the hop lasts about pi/3.33, or 0.94 s.
			float	_pow		= _fight_power * _pers.pain_power;
			if(_pers.recoil_speed_y < _pow)
			{
				_pers.recoil_speed_y	= _pow;
				_pers.recoil_speed_x	= _pers.recoil_speed_y * 8;
	
				_pers.recoil_time		= 5f / _pers.recoil_speed_y;
				_pers.recoil_start		= Time.time;
			}
		}
		
		float	last_health	= _pers.health;
		float	dmg			= _fight_damage * _pers.shield_factor;
		
		_pers.health		-= dmg;
		
		if(_pers.health <= 0)
		{
			_pers.health	= 0;
			
			if(_pers.healthEvent != null)
			{
				_pers.healthEvent(last_health, _pers.health, dmg);
			}
			
			if(_pers.dieEvent != null)
			{
				_pers.dieEvent(_who, 0);
			}
			
			for(int ic=0;ic<_pers.light_prefabs.Count;ic++)
			{
				if(_pers.light_prefabs[ic].light != null)
				{
					GameObject.Destroy(_pers.light_prefabs[ic].light);
				}
			}
			
			if(_pers.shield != null)
			{
				Destroy(_pers.shield.gameObject);
			}
			
			GameLevel.battle_objects.Remove(_pers.gameObject);
			_pers.dead = true;

			// A power of -1, used by period damage and combos, kills without a pain animation;
			// callers start die themselves.
			if(_fight_power >= 0)
			{
				_pers.startPain();
			}

			return true;
		}
		
		if(_attack_effect != null)
		{
			damageEffect(_pers, _attack_effect);
		}
		
		if(_pers.healthEvent != null)
		{
			_pers.healthEvent(last_health, _pers.health, dmg);
		}
		
		if(_pers.game_group != (int)BotGroups.player || (_pers.anim_state != "attack" && GameLevel.player.anim_state != "med"))
		{
			if(_fight_power >= 0)
			{
				_pers.startPain();
			}
		}

		return false;
	}
	
	/// <summary>
	/// Spawns a copy of _attack_effect at the target and attaches it to follow the target, with its
	/// pivot z lowered by 2. A closure on the target's AnyFnc removes and destroys it once the
	/// particle system stops. The returned entry lets callers move its pivot.
	/// </summary>
	public static SpinePersonEffect damageEffect(SpinePerson _pers, ParticleSystem _attack_effect)
	{
		GameObject			_effect_obj		= GameObject.Instantiate(_attack_effect.gameObject, _pers.transform.position, Quaternion.identity) as GameObject;
		ParticleSystem		_effect			= _effect_obj.GetComponent<ParticleSystem>();
		
		SpinePersonEffect	_pers_fx		= new SpinePersonEffect();
		_pers_fx.light						= _effect_obj;
		_pers_fx.pivot.z					-= 2f;
		_pers_fx.z_free						= true;
		_pers_fx.rotation					= _attack_effect.transform.rotation.eulerAngles;
		
		_pers.light_prefabs.Add(_pers_fx);
	
		AnyFnc_f	_effect_f	= null;
		
		_effect_f	= (float _time_val) =>
		{
			if(_effect == null)
			{
				_pers.AnyFnc				-= _effect_f;
			}
			else if(_effect.isStopped)
			{
				_pers.light_prefabs.Remove(_pers_fx);

				GameObject.Destroy(_effect_obj);

				_pers.AnyFnc				-= _effect_f;
			}
		};
		_pers.AnyFnc		+= _effect_f;
		
		return _pers_fx;
	}
	
	/// <summary>
	/// Attaches _effect to follow _pers and destroys it after _time seconds, or drops the entry if
	/// the effect object is destroyed first.
	/// </summary>
	public static SpinePersonEffect addEffect(SpinePerson _pers, GameObject _effect, float _time)
	{
		SpinePersonEffect	_pers_fx		= new SpinePersonEffect();
		_pers_fx.light						= _effect;
		
		_pers.light_prefabs.Add(_pers_fx);
		
		float			_need_time					= Time.time + _time;
		
		AnyFnc_f		_effect_f					= null;
		
		_effect_f									= (float _time_val) =>
		{
			if(_effect == null)
			{
				_pers.AnyFnc						-= _effect_f;
				
				if(_pers.light_prefabs.Contains(_pers_fx))
				{
					_pers.light_prefabs.Remove(_pers_fx);
				}
			}
			else if(_need_time <= _time_val)
			{
				_pers.light_prefabs.Remove(_pers_fx);
				GameObject.Destroy(_effect);
				_pers.AnyFnc				-= _effect_f;
			}
		};
		_pers.AnyFnc						+= _effect_f;
		
		return _pers_fx;
	}
	
	/// <summary>
	/// Attaches _effect with no timer; the caller has to remove the entry and destroy the object.
	/// </summary>
	public static SpinePersonEffect addEffect(SpinePerson _pers, GameObject _effect)
	{
		SpinePersonEffect	_pers_fx		= new SpinePersonEffect();
		_pers_fx.light						= _effect;
		
		_pers.light_prefabs.Add(_pers_fx);
		
		return _pers_fx;
	}
	
	/// <summary>
	/// Cancels any pending delay and starts entry _anim_id of the group. Callers set anim_state and
	/// callbacks first, because startAnim may play the animation at once.
	/// </summary>
	public void startAnimGroup(int _group_id, int _anim_id = 0)
	{
		wait_anim						= null;
		
		anim_group_id					= _group_id;

		anim_group						= anim_groups[_group_id];
		anim_group_len					= anim_group.anim_list.Count;

		startAnim(_anim_id);
	}

	/// <summary>
	/// Runs after the last entry. A true return from end_group_f stops here; a false return or no
	/// callback restarts the same group, which is how stay and run loop.
	/// </summary>
	public void endAnimGroup()
	{
		if(end_group_f != null)
		{
			if(end_group_f(null))
			{
				return;
			}
		}
		
		startAnimGroup(anim_group_id);
	}

	/// <summary>
	/// Resets the entry's event timing and plays its sound with a random factor of 0.95 to 1.05.
	/// After time_before seconds it sets the entry's Spine animation, non-looping, on track 0, with
	/// endAnim and startAnim hooked. With a time_before of 0 it plays at once. The player's attack
	/// plays weapon_anim_id instead, and that choice is written back to the entry.
	/// </summary>
	public void startAnim(int _anim_id)
	{
		anim_id							= _anim_id;
		anim_now						= anim_group.anim_list[_anim_id];

		anim_now.event_complited		= false;
		anim_now.wait_event				= anim_now.time_event;

		if(anim_now.sound != null)
		{
			Syletix.Sound.SoundTrack.PlaySound(anim_now.sound, GameLevel.snd_fx_vol, Random.Range(0.95f, 1.05f), anim_now.snd_loop, anim_now.sound_time);
		}
		
		float		_wait_time		= wait_time			= anim_now.time_before;
		
		wait_anim						= (float _delta_time) =>
		{
			_wait_time		-= _delta_time;

			if(_wait_time > 0)
			{
				return false;
			}

			wait_anim					= null;

			Spine.Animation	_anim;

			if(game_group == (int)BotGroups.player && anim_state == "attack")
			{
				_anim	= anim_now.animation	= spine_anim.skeleton.Data.animations[weapon_anim_id];
			}
			else
			{
				_anim					= anim_now.animation;
				if(_anim == null)
				{
					_anim				= anim_now.animation					= spine_anim.skeleton.Data.animations[anim_now.anim_ind];
				}
			}
			
				// The hooks are set again for every animation, because both handlers clear
				// themselves when they fire.
				spine_anim.state.Complete	= endAnim;
				spine_anim.state.Start		= startAnim;
			

				spine_anim.state.SetAnimation (0, _anim, false);
				// Bones and slots start from the setup pose, so the previous animation's pose does
				// not carry over.
				spine_anim.skeleton.SetToSetupPose();
			
			return true;
		};

		if(_wait_time <= 0)
		{
			wait_anim(0f);
		}
	}
	
	/// <summary>
	/// Spine start hook. It fires start_anim_f, and start_group_f on the first entry only; clearing
	/// Start makes it fire once per SetAnimation.
	/// </summary>
	public void startAnim(Spine.AnimationState _state, int _track_index)
	{
		_state.Start		= null;
		
		if(start_anim_f != null)
		{
			if(start_anim_f(null))
			{
				return;
			}
		}

		if(anim_id == 0 && start_group_f != null)
		{
			if(start_group_f(null))
			{
				return;
			}
		}
	}

	/// <summary>
	/// Spine complete hook. end_anim_f can take over by returning true. Otherwise, after time_after
	/// seconds the next entry starts, or endAnimGroup runs after the last entry. Example: in a
	/// group of 3, finishing entry 2 makes _next_anim 3, which calls endAnimGroup.
	/// </summary>
	public void endAnim(Spine.AnimationState _state, int _track_index, int _loop_count)
	{
		_state.Complete					= null;
		
		if(end_anim_f != null)
		{
			if(end_anim_f(null))
			{
				return;
			}
		}
		
		float		_wait_time		= wait_time			= anim_now.time_after;

		wait_anim						= (float _delta_time) =>
		{
			_wait_time		-= _delta_time;

			if(_wait_time > 0)
			{
				return false;
			}

			wait_anim					= null;

			int	_next_anim				= anim_id + 1;

			if(_next_anim >= anim_group_len)
			{
				endAnimGroup();
			}
			else
			{
				startAnim(_next_anim);
			}
			return true;
		};
		if(_wait_time <= 0)
		{
			wait_anim(0f);
		}
	}
	
	public delegate void AnyFnc_f(float _time);
	private delegate void DieEvent_f(object _killer, int _type);
	private delegate void HealthEvent_f(float _last_hp, float _now_hp, float _damage);

	public delegate bool endAnimF(object _any_data = null);
	public delegate bool endAnimGroupF(object _any_data = null);
	public delegate void eventAnimF(object _any_data = null);
	
	private delegate void runCycle_f();
	
	/// <summary>
	/// waitF returns false while its delay is still running and true once it has acted.
	/// </summary>
	public delegate bool waitF(float _delta_time);
	
	/// <summary>
	/// Plays a step sound, with a random factor of 0.9 to 1.1, whenever the next step time has
	/// passed during run, and schedules the following step walk_snd_time later.
	/// </summary>
	private void playWalkSound(float _time_val)
    {
        if (anim_state == "run" && walk_step_time <= _time_val)
        {
            Syletix.Sound.SoundTrack.PlaySound(walk_sound, GameLevel.snd_fx_vol, Random.Range(0.9f, 1.1f), 0, 0);
            walk_step_time += walk_snd_time;
        }
    }

	/// <summary>
	/// Player health listener added in initInGame; it redraws the bar from health / max_health
	/// after every hit.
	/// </summary>
	private void updateHealthBar(float _last_hp, float _now_hp, float _damage)
	{
		GameLevel.self.setLineBarState(this, health_bar, health / max_health, 7);
	}
}
