/// <summary>
/// Contract for objects that handle pause and resume and expose a Register call.
/// </summary>
public interface IPausable
{
    void OnPause();
    void OnResume();
    void Register();
}
