/*
 * Fades the screen out from fully covered, then, once that fade ends, fades back in while warming
 * shaders chosen by Global.loadName, and loads that scene when the fade-in completes.
 */
using UnityEngine;

public class LoaddingScene : MonoBehaviour
{
	private float time = 0f;
	public Texture2D[] animations;
	private int nowFram = 0;
	MRFadeInOut fadeInOut;

	// Use this for initialization
	void Start () {
		GameObject mygameObject = MRSceneObj.Instance.Find ("GO_FadeInOut");
		fadeInOut = mygameObject.GetComponent<MRFadeInOut> ();
		fadeInOut._alphaFadeValue = 1f;
		fadeInOut.FadeOut ();
		fadeInOut.onFadeOut = delegate {
			loadScene ();					
		 };
	}
	/// <summary>
	/// Only scene names starting with "Track" warm the selected character and level shaders; the
	/// onFadeIn handler is set right after FadeIn starts.
	/// </summary>
	public void loadScene(){
		fadeInOut.FadeIn();
		if(Global.loadName == "MonsterSelection2"){
			MRHelper.warmUpAllCharacterShader();
		}else{
			string type = Global.loadName.Substring(0,5);
			if(type=="Track"){
				MRHelper.warmUpCharacterShader(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId);
				MRHelper.warmUpLevelShader(Global.selectedLevel);
			}
		}
		fadeInOut.onFadeIn = delegate{
			Application.LoadLevel(Global.loadName);								
		};
	}
}
