// Stand-in for the Unity engine (not Unity's code): GUIContent (the text, image and tooltip a control shows).
using System;

namespace UnityEngine
{
	[Serializable]
	public class GUIContent
	{
		string contentText = "";
		Texture contentImage;
		string contentTooltip = "";

		public GUIContent()
		{
		}

		public GUIContent(string text)
			: this(text, null, "")
		{
		}

		public GUIContent(Texture image)
			: this("", image, "")
		{
		}

		public GUIContent(string text, Texture image)
			: this(text, image, "")
		{
		}

		public GUIContent(string text, Texture image, string tooltip)
		{
			this.text = text;
			this.image = image;
			this.tooltip = tooltip;
		}

		public string text
		{
			get { return contentText; }
			set { contentText = value ?? ""; }
		}

		public Texture image
		{
			get { return contentImage; }
			set { contentImage = value; }
		}

		public string tooltip
		{
			get { return contentTooltip; }
			set { contentTooltip = value ?? ""; }
		}

		// What the screen listing shows for this content: its text, else its image's name.
		internal string Describe()
		{
			if (!string.IsNullOrEmpty(contentText))
				return contentText;
			if (contentImage != null)
				return contentImage.name;
			return "";
		}
	}
}
