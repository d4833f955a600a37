/// <summary>
/// 打开窗口时传给 ResetWindow 的数据；data 原样保存（null、单个值，或 object[]）。
/// </summary>
public class ShowWindowData
{
    public object data;

    public ShowWindowData()
    {
    }

    public ShowWindowData(object data)
    {
        this.data = data;
    }

    public ShowWindowData(params object[] data)
    {
        this.data = data;
    }
}
