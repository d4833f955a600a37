/// <summary>
/// 消息入口：SendMessageCommand 把消息交给 FController；工作线程发来的消息排到主线程再分发。
/// </summary>
public class Facade
{
    private static readonly Facade instance = new Facade();

    public static Facade Instance
    {
        get { return instance; }
    }

    public void SendMessageCommand(string name, object body = null)
    {
        FMessage message = new FMessage(name, body);
        // IsMainThread is true for every thread until Loom records an id, so early calls dispatch
        // inline. Otherwise the message waits for the next Loom Update.
        if (Loom.IsMainThread)
        {
            FController.Instance.ExecuteCommand(message);
        }
        else
        {
            Loom.QueueOnMainThread(() => FController.Instance.ExecuteCommand(message));
        }
    }
}
