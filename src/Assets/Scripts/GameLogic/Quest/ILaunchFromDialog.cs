/// <summary>
/// Single-method contract: implementers return a string from NextAction when launched from a
/// dialog.
/// </summary>
public interface ILaunchFromDialog
{
    string NextAction();
}
