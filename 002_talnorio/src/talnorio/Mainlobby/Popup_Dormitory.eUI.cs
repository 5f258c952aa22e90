namespace talnorio.Mainlobby
{
    /// <summary>
    /// Name enums for the child kinds this view names none of: the child collecting casts a list's count
    /// to them to check a child's name, so they hold no names.
    /// </summary>
    public partial class Popup_Dormitory
    {
        enum eUISprite
        {
        }

        enum eUITexture
        {
        }
    }
}
