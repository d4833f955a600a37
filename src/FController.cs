/*
 * Dispatches named messages. A registered command type is instantiated fresh for each message and
 * run first; then each view subscribed to that name gets OnMessage. The name-keyed maps are shared
 * through the single static Instance. Registering a command under an existing name replaces it,
 * while views accumulate per name.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 消息控制器：按消息名保存注册的命令类型和视图，ExecuteCommand 把消息交给它们。
/// </summary>
public class FController : IController
{
    private static readonly FController instance = new FController();

    private readonly Dictionary<string, Type> commandMap = new Dictionary<string, Type>();
    private readonly Dictionary<string, List<IView>> viewMap = new Dictionary<string, List<IView>>();

    public static FController Instance
    {
        get { return instance; }
    }

    public void RegisterCommand(string messageName, Type commandType)
    {
        commandMap[messageName] = commandType;
    }

    public void RemoveCommand(string messageName)
    {
        // Removing a name that was never registered does nothing, because Dictionary.Remove just
        // returns false.
        commandMap.Remove(messageName);
    }

    public bool HasCommand(string messageName)
    {
        return commandMap.ContainsKey(messageName);
    }

    /// <summary>
    /// Set-like: a view registered twice for a name still gets one delivery.
    /// </summary>
    public void RegisterViewCommand(IView view, string[] commandNames)
    {
        foreach (string name in commandNames)
        {
            List<IView> views;
            if (!viewMap.TryGetValue(name, out views))
            {
                views = new List<IView>();
                viewMap[name] = views;
            }
            if (!views.Contains(view))
            {
                views.Add(view);
            }
        }
    }

    public void RemoveViewCommand(IView view, string[] commandNames)
    {
        foreach (string name in commandNames)
        {
            List<IView> views;
            if (viewMap.TryGetValue(name, out views))
            {
                // The list stays in the map after its last view leaves, and ExecuteCommand then
                // iterates an empty list.
                views.Remove(view);
            }
        }
    }

    public void ExecuteCommand(IMessage message)
    {
        Type commandType;
        // The command type needs a public parameterless constructor. A type that does not
        // implement ICommand throws InvalidCastException here, before any view is notified.
        if (commandMap.TryGetValue(message.Name, out commandType))
        {
            ((ICommand)Activator.CreateInstance(commandType)).Execute(message);
        }
        List<IView> views;
        if (!viewMap.TryGetValue(message.Name, out views))
        {
            return;
        }
        // Iterating a copy lets a view unregister itself during delivery, or be dropped below,
        // without breaking the loop. A view added meanwhile waits for the next message.
        foreach (IView view in views.ToArray())
        {
            // A destroyed window or scene object that never removed itself is dropped.
            UnityEngine.Object obj = view as UnityEngine.Object;
            // ReferenceEquals checks the real reference, while Unity's overloaded == reports a
            // destroyed object as null. A view that is not a Unity object gives obj null and
            // passes straight through.
            if (!ReferenceEquals(obj, null) && obj == null)
            {
                views.Remove(view);
                continue;
            }
            view.OnMessage(message);
        }
    }
}
