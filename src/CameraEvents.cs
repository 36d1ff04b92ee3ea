/// <summary>
/// Camera event names held as string constants, each value identical to its field name.
/// </summary>
public struct CameraEvents {
    public const string OnCameraStart = "OnCameraStart";
    public const string OnPlayerTransiFOV = "OnPlayerTransiFOV";
    public const string OnCameraChangeSensitivity = "OnCameraChangeSensitivity";
    public const string OnCameraChangeTargets = "OnCameraChangeTargets";
    public const string OnCameraChangeAim = "OnCameraChangeAim";
}
