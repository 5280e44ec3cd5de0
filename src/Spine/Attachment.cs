/*
 * Factory contract that creates a skin's attachments by type and name, plus the attachment kinds.
 */
using System;

namespace Spine
{
	public interface AttachmentLoader
	{
		Attachment NewAttachment (Skin skin, AttachmentType type, String name);
	}

	public enum AttachmentType
	{
		region, regionsequence, boundingbox
	}
}
