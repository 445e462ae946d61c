/*
 * Localizes one UILabel when it wakes. If the label has no font, it picks one for the current
 * language; for Chinese it also applies layout overrides. It then fills the text from a
 * translation ID or from a literal string.
 */
using UnityEngine;

public class MRUILanguageSetting : MonoBehaviour {
	
	public enum FontType{
		None,
		TTF,
		Normal,
		White,
	}
	
 	public LanguageENUM language;
	public FontType fontType;
	
 	public int translationId;
	public int chineseFontSize;
	
	public int spacingX;
	public int spacingY;
	
	public Vector3 localPosition = Vector3.zero;
	public Vector3 localScale = Vector3.one;
	
	
	
	UILabel label;
	
	string text;
	
	bool isUseId = true;
	
	void Awake () {

		label = GetComponent<UILabel>();

		if(Global.language ==LanguageENUM.CHINESE)
		{
			// Layout overrides apply only for Chinese, and English keeps the label's authored
			// layout. The English branch offers no TTF choice, so TTF or None leaves the font
			// unset there.
			SetLabelLayout(label);
			if(label.bitmapFont == null && label.trueTypeFont==null)
			{
				if(fontType == FontType.Normal)
					label.bitmapFont = Singleton<MRLanguage>.Instance.chineseFont;
				else if(fontType == FontType.White)
				{
 						label.bitmapFont = Singleton<MRLanguage>.Instance.chineseFont_White;
				}
				else if(fontType == FontType.TTF)
					label.trueTypeFont = Singleton<MRLanguage>.Instance.chineseTTF;
			}
		}
		else if(Global.language ==LanguageENUM.ENGLISH)
		{
			if(label.bitmapFont == null && label.trueTypeFont==null)
			{
				if(fontType == FontType.Normal)
					
					label.bitmapFont = Singleton<MRLanguage>.Instance.englishFont;
				else if(fontType == FontType.White)
					label.bitmapFont = Singleton<MRLanguage>.Instance.englishFont_White;
			}
			
		}
			
		
	 
		
		
		
		if(translationId !=0)
		SetText(translationId);
	
	}
	
	void Start () {
	}
	
	public void SetLabelLayout(UILabel label)
	{
		if(label == null)
			return;
		
		// Vector3.zero, Vector3.one and 0 mean "not set", so any field left at its default keeps
		// the label's own value.
		if(localPosition!= Vector3.zero)
			label.transform.localPosition = localPosition;
		if(localScale != Vector3.one)
			label.transform.localScale = localScale;
		
		if(chineseFontSize!=0)
			label.fontSize = chineseFontSize;
		
		if(spacingX !=0)
			label.spacingX = spacingX;
		if(spacingY!=0)
			label.spacingY = spacingY;
		
	}
	
	
	public void SetText(int id)
	{
		translationId = id;
		
		if(label!=null)
		{
			// After SetText(string) has run, isUseId stays false, so later ID calls only record
			// the ID and show the stored string again.
			if(isUseId)
				label.text = Singleton<MRLanguage>.Instance.GetText(id);
			else
				label.text = text;
		}
			
		
	}
	
	public void SetText(string str)
	{
		isUseId = false;
		text = str;
		
		if(label!=null)
		{
			label.text = text;
		}
		
	}
	
}
