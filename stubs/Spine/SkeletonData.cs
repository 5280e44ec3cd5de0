// Stand-in for the skeletal animation plug-in's SkeletonData (Spine): the setup data of a skeleton, built in code by the host.
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// How the host builds one (bones before their children; slot and skin indices match):
	/// <code>
	/// SkeletonData data	= new SkeletonData();
	/// BoneData root		= new BoneData("root", null);
	/// BoneData sword		= new BoneData("sword_r", root) { x = 0.3f, y = 1f };
	/// data.Bones.Add(root); data.Bones.Add(sword);
	/// data.Slots.Add(new SlotData("sword1", sword));	// slot index 0
	/// Skin skin			= new Skin("default");
	/// skin.AddAttachment(0, "sword1", new RegionAttachment("sword1") { width = 1, height = 0.2f });
	/// data.Skins.Add(skin);
	/// data.animations.Add(new Animation("idle", 1.5f));
	/// SkeletonDataAsset asset	= ScriptableObject.CreateInstance&lt;SkeletonDataAsset&gt;();
	/// asset.skeletonData	= data;
	/// </code>
	/// SpinePerson finds a slot's image in the "default" skin under the slot's own name, so name
	/// each attachment like its slot.
	/// </summary>
	public class SkeletonData
	{
		public List<BoneData>	Bones		= new List<BoneData>();
		public List<SlotData>	Slots		= new List<SlotData>();
		public List<Skin>		Skins		= new List<Skin>();
		public List<Animation>	animations	= new List<Animation>();

		public List<Animation> Animations
		{
			get { return animations; }
		}

		public Skin FindSkin(string name)
		{
			for(int i=0;i<Skins.Count;i++)
			{
				if(Skins[i].Name == name)
				{
					return Skins[i];
				}
			}
			return null;
		}

		public Animation FindAnimation(string name)
		{
			for(int i=0;i<animations.Count;i++)
			{
				if(animations[i].Name == name)
				{
					return animations[i];
				}
			}
			return null;
		}
	}
}
