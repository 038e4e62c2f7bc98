/// <summary>
/// Contract for objects that expose one parameterless Activate action.
/// </summary>
public interface Activateable
{
    void Activate();
}
