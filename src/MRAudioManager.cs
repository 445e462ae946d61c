using UnityEngine;

public enum SoundType
{
    Sound_UI_Title,
    Sound_UI_Clic,
    Sound_UI_Select,
    Sound_UI_Select_Scale,
    Sound_UI_Menu,
    Sound_UI_Loading,
    Sound_UI_LootDropTap,
    Sound_UI_LootDropOpen,
    Sound_UI_Monster_Open,
    Sound_UI_Monster_Close,
    sound_UI_CounterPing,
    sound_UI_CounterPingFinish,
    Sound_Level_Move,
    Sound_Level_Hit,
    Sound_Level_HitNotice,
    Sound_Level_Hurt,
    Sound_Level_Hammer,
    Sound_Level_Enter,
    Sound_Level_Victory,
    Sound_Level_GetScore,
    Sound_Level_Coins_Pick,
    Sound_Level_Coins_Drop,
    Sound_Level_Charge,
    Sound_Level_Charge_Good,
    Sound_Level_Charge_Perfect,
    Sound_Level_Charge_Fail,
    Music_lvl_victory
}

public enum MusicType
{
    Music_MainTitle,
    Music_Stage01,
    Music_Stage02,
    Music_Stage03,
    Music_Stage04
}

/// <summary>
/// Sound and music requests of the game. The audio device is not rebuilt, so nothing is heard:
/// it keeps the music track playing and the switches that the
/// settings turn (GameManager.MusicOn/SoundOn, Global.Ismute with AudioListener.pause).
/// </summary>
public class MRAudioManager : Singleton<MRAudioManager>
{
    public bool MusicOn = true;
    public bool SoundOn = true;

    /// <summary>
    /// The track started by playMusic and not stopped since; null when none plays.
    /// </summary>
    private MusicType? _currentMusic;

    /// <summary>
    /// The object the music plays at (a camera of the current scene).
    /// </summary>
    private GameObject _musicListener;

    /// <summary>
    /// A sound is over at once: nothing keeps it. Muted music keeps its track, as a muted source
    /// keeps playing.
    /// </summary>
    public void playSound(SoundType type, GameObject listener)
    {
    }

    /// <summary>
    /// The same track asked again goes on unless restart is set.
    /// </summary>
    public void playMusic(MusicType type, GameObject listener, bool restart = false)
    {
        if (_currentMusic == type && _musicListener == listener && !restart)
            return;
        _currentMusic = type;
        _musicListener = listener;
    }

    public void StopMusic(MusicType type, GameObject listener)
    {
        if (_currentMusic == type)
        {
            _currentMusic = null;
            _musicListener = null;
        }
    }

    /// <summary>
    /// The UI clips would be loaded onto the menu camera here; there are no clips to load.
    /// </summary>
    public void PreLoadUISound(GameObject listener)
    {
    }
}
