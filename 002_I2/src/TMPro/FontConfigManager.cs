/*
 * Picks fonts and materials to match the language code reported by I2.Loc.LocalizationManager.
 * Fonts change only for "ja", "zh" and "ko", taken from the AsianFonts entry with that code.
 * Materials are matched by name to a position in the configured lists, and the material at that
 * same position is returned from the list whose code matches the current language. Both methods
 * return their argument when no replacement is found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TMPro {
    public class FontConfigManager : FrimaEngine.MonoSingleton<FontConfigManager> {
        public List<MaterialConfig> m_MaterialConfig = new List<MaterialConfig>();
        public List<AsianFonts> m_AsianFonts = new List<AsianFonts>();

        protected override void Init() {
        }

        //--Used to get localized font in the TMP Editor
        public TextMeshProFont GetLocalizedFont(TextMeshProFont aOldFont) {
            string localID = I2.Loc.LocalizationManager.CurrentLanguageCode;
            
            // Any other language code keeps the font it was given.
            if(localID != "ja" && localID != "zh" && localID != "ko")
                return aOldFont;	//-Latin Characters Used

            for(int i = 0; i < m_AsianFonts.Count; i++) {
                if(m_AsianFonts[i].m_LocID == localID) {
                    // An entry for the language with an empty font reference also falls back to
                    // the given font.
                    if(FrimaEngine.RData.IsNullOrEmpty(m_AsianFonts[i].m_Font))
                        return aOldFont;
                    
                    return m_AsianFonts[i].m_Font.target as TextMeshProFont;
                }
            }

            return aOldFont;
        }

        //--Used to get Material to sync with modified font in game-play
        public Material GetLocalizedMaterial(Material aMaterial) {
            string localID = I2.Loc.LocalizationManager.CurrentLanguageCode;

            // Other languages use the "en-US" list, so Latin text still gets a synced material.
            if(localID != "ja" && localID != "zh" && localID != "ko")
                localID = "en-US";

            int mIndex = 0;
            for(int i = 0; i < m_MaterialConfig.Count; i++) {			//Language Books
                for(int j = 0; j < m_MaterialConfig[i].m_Material.Count; j++) {		//Material within various Language Books
                    string matName = aMaterial.name;
                    // Runtime copies of a material get " (Instance)" appended, possibly more than
                    // once; for example "Title (Instance) (Instance)" becomes "Title" before the
                    // compare.
                    while(matName.Contains(" (Instance)")) {
                        matName = matName.Replace(" (Instance)", string.Empty);
                    }
                    if((m_MaterialConfig[i].m_Material[j].target as Material).name == matName) {
                        // The break leaves only the inner loop, so a match in a later list
                        // overrides an earlier one; if nothing matches, mIndex stays 0.
                        mIndex = j;
                        break;
                    }
                }
            }

            // If no list has the language code, the original material is returned.
            for(int i = 0; i < m_MaterialConfig.Count; i++) {
                if(m_MaterialConfig[i].m_LocID == localID)
                    return m_MaterialConfig[i].m_Material[mIndex].target as Material;
            }

            return aMaterial;
        }
    }

    [System.Serializable]
    public class MaterialConfig {
        public string m_LocID;
        public List<FrimaEngine.RData> m_Material;
    }

    [System.Serializable]
    public class AsianFonts {
        public string m_LocID;
        public FrimaEngine.RData m_Font;
    }
}
