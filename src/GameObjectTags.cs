/// <summary>
/// Named string constants for object tags, such as vehicle parts, turrets, bullets and managers.
/// They keep each tag spelled the same way wherever it is compared.
/// </summary>
public class GameObjectTags
{
    public const string HELMET = "Helmet";
    public const string BODY = "Body";
    public const string TYRE = "Tyre";
    public const string PROP = "Prop";
    public const string PART = "Part";
    public const string DETACHED_PART = "DetachedPart";
    public const string TURRET = "Turret";

    public const string EVERYPLAY = "Everyplay";

    public const string SUPERSONIC = "Supersonic";

    public const string ASSET_MANAGER = "AssetManager";

    public const string BULLET = "Bullet";

    public const string DONTFLIP = "DontFlip";
}
