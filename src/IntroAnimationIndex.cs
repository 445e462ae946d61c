/// <summary>
/// Camera clips of the intro scene (LoadingIntro); NULL before the first one.
/// </summary>
public enum IntroAnimationIndex
{
    NULL,
    Intro_sc01,
    Intro_sc02,
    Intro_sc03
}

/// <summary>
/// Animator states of the intro's character; each name is also the animator's bool parameter.
/// </summary>
public enum CharacterAnimationIndex
{
    NULL,
    RS_prepare_intro,
    RS_run,
    RS_dash
}
