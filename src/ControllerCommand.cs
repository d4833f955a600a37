public class ControllerCommand : ICommand
{
    #region ICommand Members
    /// <summary>
    /// Empty by default; a subclass can override it to act on the message.
    /// </summary>
    public virtual void Execute(IMessage message)
    {

    }
    #endregion
}
