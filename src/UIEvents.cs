/// <summary>
/// String names of UI events for the settings screen, cursor visibility, menu buttons, shop, screen
/// transitions and item purchase. Two values differ from their field names: OnUICursorHidden holds
/// OnUICursorHiden and OnPlayButtonClicked holds OnButtonPlayClicked, so string matching must use
/// these values.
/// </summary>
public struct UIEvents {
    public const string OnUIScreenSettings = "OnUIScreenSettings";
    public const string OnUIScreenExitSettings = "OnUIScreenExitSettings";
    public const string OnUICursorVisible = "OnUICursorVisible";
    public const string OnUICursorHidden = "OnUICursorHiden";
    public const string OnPlayButtonClicked = "OnButtonPlayClicked";
    public const string OnSettingsButtonClicked = "OnSettingsButtonClicked";
    public const string OnQuitButtonClicked = "OnQuitButtonClicked";
    public const string OnReturnToMenu = "OnReturnToMenu";
    public const string OnShopOpened = "OnShopOpened";
    public const string OnShopClosed = "OnShopClosed";
    public const string OnUIScreenStartTransition = "OnUIScreenStartTransition";
    public const string OnUIScreenEndTransition = "OnUIScreenEndTransition";
    public const string OnItemBought = "OnItemBought";
}
