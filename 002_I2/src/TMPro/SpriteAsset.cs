/*
 * Holds a sprite sheet, its material and sprite data for TextMeshPro.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TMPro
{
    public class SpriteAsset : ScriptableObject
    {
        public Texture spriteSheet;
        public Material material;
        public List<SpriteInfo> spriteInfoList;

        private List<Sprite> m_sprites;
		
        private void OnEnable()
        {
        }

        public void AddSprites(string path)
        {
        }

        private void OnValidate()
        {
            // Informs TMPro event listeners, passing this asset, whenever it is validated in the
            // editor.
            TMPro_EventManager.ON_SPRITE_ASSET_PROPERTY_CHANGED(true, this);
        }
    }
}
