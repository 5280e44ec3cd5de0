// Stand-in for the skeletal animation plug-in's Skin (Spine): attachments by slot index and name.
using System.Collections.Generic;

namespace Spine
{
	public class Skin
	{
		public string	Name;

		private Dictionary<KeyValuePair<int, string>, Attachment>	attachments	= new Dictionary<KeyValuePair<int, string>, Attachment>();

		public Skin(string name)
		{
			Name	= name;
		}

		public void AddAttachment(int slotIndex, string name, Attachment attachment)
		{
			attachments[new KeyValuePair<int, string>(slotIndex, name)]	= attachment;
		}

		/// <summary>Null when the skin has no such attachment.</summary>
		public Attachment GetAttachment(int slotIndex, string name)
		{
			Attachment attachment;
			attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out attachment);
			return attachment;
		}
	}
}
