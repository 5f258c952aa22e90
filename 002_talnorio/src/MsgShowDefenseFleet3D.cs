/// <summary>
/// Message whose show flag turns the defence fleet 3D view root on or off.
/// </summary>
public class MsgShowDefenseFleet3D
{
    public bool show;
}
