/*
 * Drives the colour of a light made of tk2d sprites and dims lights that overlap. Each instance
 * joins the static activeLights list in Start and leaves it in OnDestroy. Colour is kept
 * normalised so its brightest channel is 1, then scaled toward black by light_alpha times
 * attenuation and written to the first ligthing sprites. Every 0.2 s LateUpdate recomputes
 * attenuation from the distances to other lights, and testOverlay does the same for every
 * registered light in one pass.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LightSprite : MonoBehaviour
{
	public static float Z = 0.15f;
	
	public static List<LightSprite> activeLights = new List<LightSprite>();
	
	public tk2dSpriteCollectionData spriteCollection;
	
	public bool ignor_overlay = false;
	
	public List<tk2dSprite> sprites = new List<tk2dSprite>();
	
	public int spriteId = -1;
	
	public int width = 256;
	
	public int height = 256;
	
	/// <summary>
	/// Number of sprites coloured by setColor. The setter keeps it at least 1, and sprites must
	/// hold that many entries.
	/// </summary>
	public int _ligthing = 1;
	
	public int ligthing
	{
		get
		{
			return _ligthing;
		}
		set
		{
			_ligthing = value;
			if(_ligthing < 1) _ligthing = 1;
		}
	}
	
	[SerializeField]
	private float _light_alpha = 1.0f;
	
	public float light_alpha
	{
		get
		{
			return _light_alpha;
		}
		set
		{
            _light_alpha = value;
            if(_light_alpha < 0.0f) _light_alpha = 0.0f;
            else if(_light_alpha > 1.0f) _light_alpha = 1.0f;
            setAlpha();
		}
	}
	
	[SerializeField]
	private Color alpha_color = Color.white;
	
	public Color ligth_color
	{
		get
		{
			return alpha_color;
		}
		set
		{
			// For example, (0.5, 0.25, 0) gives d 0.5, k 2 and a stored (1, 0.5, 0). Pure black
			// leaves the stored colour unchanged.
			float r = value.r;
			float g = value.g;
			float b = value.b;
			
			float d = Mathf.Max(new float[]{r,g,b});
			if(d > 0.0f)
			{
				float k = 1.0f/d;
				alpha_color = new Color(r*k,g*k,b*k,1.0f);
			}
			
            setAlpha();
		}
	}
    
    private float light_time = 0.2f;
    
    [SerializeField]
    public float attenuation = 1.0f;
	
	private void setAlpha()
	{
		// Both ends of the lerp have alpha 1, so dimming changes only RGB. For example,
		// light_alpha 1 with attenuation 0.5 gives half brightness.
		Color light_color = Color.Lerp(Color.black, alpha_color, _light_alpha * attenuation);
		
        setColor(light_color);
	}
	
    private void setColor(Color _color)
    {
		for(var i=0;i<ligthing;i++)
		{
	        sprites[i].color = _color;
		}
    }

	void OnDestroy()
	{
		removeFromActive();
	}
	
    void Start()
    {
        Vector3 pos = transform.position;
        pos.z = Z;
        transform.position = pos;
        // Assigning through the setter renormalises the serialized colour and calls setAlpha,
        // which gives the sprites their first colour.
        alpha_color = ligth_color;
		addToActive();
    }
    
    void LateUpdate()
    {
		light_time -= Time.deltaTime;
		if(light_time <= 0.0f)
		{
			light_time = 0.2f;
			if(ignor_overlay)
			{
				if(attenuation != 1)
				{
					attenuation = 1.0f;
					setAlpha();
				}
				return;
			}
			int cnt = activeLights.Count;
			float overlap_attenuation = 1.0f;
			LightSprite me = this;
			for(var i=0;i<cnt;i++)
			{
				LightSprite base_light = activeLights[i];
				if(me != base_light && !base_light.ignor_overlay)
				{
					float distance_test = Vector3.Distance(me.transform.position, base_light.transform.position);
					// The width sum is divided as integers, so 256 + 256 gives 2. Dividing by the
					// neighbour's attenuation lets dimmed neighbours reach less far.
					distance_test = distance_test / ((me.width + base_light.width) / 200) / base_light.attenuation;
					if(distance_test < 1.0f)
					{
						// For example, two 256-wide lights 1.2 apart with neighbour attenuation 1
						// give 1.2 / 2 / 1 = 0.6, so the factor is 0.6. Each close neighbour
						// multiplies in, and one nearer than 1.0 counts as 0.5.
						if(distance_test < 0.5f) distance_test = 0.5f;
						overlap_attenuation *= distance_test;
					}
				}
			}
			
			if(overlap_attenuation < 1.0f)
			{
				if(me.attenuation != overlap_attenuation)
				{
					me.attenuation = overlap_attenuation;
					me.setAlpha();
				}
			}
			else if(me.attenuation != 1.0f)
			{
				me.attenuation = 1.0f;
				me.setAlpha();
			}
		}
    }
    
    public void addToActive()
    {
        int idx = activeLights.IndexOf(this);
		if(idx < 0)
		{
			activeLights.Add(this);
		}
    }
    
    public void removeFromActive()
    {
        int idx = activeLights.IndexOf(this);
		if(idx >= 0)
		{
			activeLights.RemoveAt(idx);
		}
    }
	
	/// <summary>
	/// Lights are handled in list order, so later ones divide by attenuation values already updated
	/// earlier in the same pass. A ratio above 1 is clamped to 1, which multiplies in with no
	/// effect.
	/// </summary>
	public static void testOverlay()
	{
		int cnt = activeLights.Count;
		for(var i=0;i<cnt;i++)
		{
			float overlap_attenuation = 1.0f;
			LightSprite me = activeLights[i];
			if(me.ignor_overlay)
			{
				if(me.attenuation != 1)
				{
					me.attenuation = 1.0f;
					me.setAlpha();
				}
				continue;
			}
			for(var j=0;j<cnt;j++)
			{
				LightSprite base_light = activeLights[j];
				if(i != j && !base_light.ignor_overlay)
				{
					float distance_test = Vector3.Distance(me.transform.position, base_light.transform.position);
					distance_test = distance_test / ((me.width + base_light.width) / 200) / base_light.attenuation;
					distance_test = distance_test > 1.0f ? 1.0f : (distance_test < 0.5f ? 0.5f : distance_test);
					overlap_attenuation *= distance_test;
				}
			}
			if(overlap_attenuation < 1.0f)
			{
				if(me.attenuation != overlap_attenuation)
				{
					me.attenuation = overlap_attenuation;
					me.setAlpha();
				}
			}
			else if(me.attenuation != 1.0f)
			{
				me.attenuation = 1.0f;
				me.setAlpha();
			}
		}
    }
}
