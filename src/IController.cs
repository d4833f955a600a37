/// <summary>
/// Controller contract mapping message names to command types, registering per-view commands,
/// executing by message, and querying or removing registrations.
/// </summary>
public interface IController
{
    void RegisterCommand(string messageName, System.Type commandType);
    void RegisterViewCommand(IView view, string[] commandNames);
    void ExecuteCommand(IMessage message);
    void RemoveCommand(string messageName);
    void RemoveViewCommand(IView view, string[] commandNames);
    bool HasCommand(string messageName);
}
