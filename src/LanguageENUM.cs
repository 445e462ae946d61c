/// <summary>
/// CHINESE is 0, so it is the default value of this type.
/// </summary>
public enum LanguageENUM
{
    CHINESE,
    ENGLISH
}
