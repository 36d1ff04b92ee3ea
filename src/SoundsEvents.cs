/*
 * Names of sound events as string constants, each equal to its field name: menu and world themes,
 * button and menu sounds.
 */
using AK.Wwise;

public struct SoundsEvents {
    public const string OnPlayThemeMenu = "OnPlayThemeMenu";
    public const string OnPlayThemeWorld = "OnPlayThemeWorld";
    public const string PlayButtonClickedSound = "PlayButtonClickedSound";
    public const string PlayButtonHoverSound = "PlayButtonHoverSound";
    public const string PlayOpenMenuSound = "PlayOpenMenuSound";
    public const string PlayCloseMenuSound = "PlayCloseMenuSound";
}
