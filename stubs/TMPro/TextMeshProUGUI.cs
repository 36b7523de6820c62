// Stand-in for TextMesh Pro (TMPro): TextMeshProUGUI, the UI text graphic; nothing is drawn, the text and style are kept.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : MaskableGraphic
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected TextMeshProFont m_fontAsset;
		[SerializeField] protected Material m_fontMaterial;
		[SerializeField] protected VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
		[SerializeField] protected bool m_enableVertexGradient;

		// Set by any change of text or style; whoever reads it clears it.
		public bool hasChanged { get; set; }

		public override void SetVerticesDirty() { hasChanged = true; }
		public override void SetMaterialDirty() { hasChanged = true; }

		public string text
		{
			get { return m_text; }
			set
			{
				if (m_text == value)
					return;
				m_text = value;
				SetVerticesDirty();
			}
		}

		public TextMeshProFont font
		{
			get { return m_fontAsset; }
			set { m_fontAsset = value; SetMaterialDirty(); }
		}

		// The instance material of the text (a copy of the font's shared material, as TMP makes it on first read).
		public Material fontMaterial
		{
			get
			{
				if (m_fontMaterial == null && m_fontAsset != null && m_fontAsset.material != null)
					m_fontMaterial = new Material(m_fontAsset.material);
				return m_fontMaterial;
			}
			set { m_fontMaterial = value; SetMaterialDirty(); }
		}

		public VertexGradient colorGradient
		{
			get { return m_fontColorGradient; }
			set { m_fontColorGradient = value; m_enableVertexGradient = true; SetVerticesDirty(); }
		}

		public bool enableVertexGradient
		{
			get { return m_enableVertexGradient; }
			set { m_enableVertexGradient = value; }
		}
	}
}
