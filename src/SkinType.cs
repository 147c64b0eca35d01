/// <summary>
/// 皮肤类型: the skin shop's two views.
/// </summary>
public enum SkinType
{
    Bullet,
    Gun
}
