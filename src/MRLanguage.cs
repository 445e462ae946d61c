/*
 * Singleton that loads one TrueType font and four NGUI bitmap fonts through the asset manager on
 * Awake and exposes them as public fields. GetText forwards a numeric id to the translation
 * manager.
 */
using UnityEngine;

/// <summary>
/// 多语言管理，主要是用于初始化字体
/// </summary>
public class MRLanguage : Singleton<MRLanguage> {

    public UIFont chineseFont;
    public UIFont chineseFont_White;
    public UIFont englishFont;
    public UIFont englishFont_White;
    public Font chineseTTF;

	public override void Awake () {
		base.Awake ();

        // The cast with 'as' leaves chineseTTF null when the asset is missing or is not a Font.
        chineseTTF = CALVINEX.MRAssetManager.Instance.Load("Zao Zi Gong Fang Childlike innocence Bold Figure Chinese Font(Normal Font) -Simplified Chinese") as Font;

		// Each bitmap font is loaded as a prefab GameObject. If a load fails, that field keeps
		// whatever value it had before.
		GameObject obj = CALVINEX.MRAssetManager.Instance.Load("GROBOLD_CHN") as GameObject;
		if (obj != null) {
			chineseFont = obj.GetComponent<UIFont>();
		}

		GameObject obj_claw = CALVINEX.MRAssetManager.Instance.Load("GROBOLD_White_CHN") as GameObject;
		if (obj_claw != null) {
			chineseFont_White = obj_claw.GetComponent<UIFont>();
		}

		GameObject obj2 = CALVINEX.MRAssetManager.Instance.Load("GROBOLD_ENG") as GameObject;
		if (obj2 != null) {
			englishFont = obj2.GetComponent<UIFont>();
		}

		GameObject obj3 = CALVINEX.MRAssetManager.Instance.Load("GROBOLD_White_ENG") as GameObject;
		if (obj3 != null) {
			englishFont_White = obj3.GetComponent<UIFont>();
		}
	}

	public string GetText(int id) {
		return TranslatedInfoMgr.GetInstance ().GetTextById (id);
	}
}
