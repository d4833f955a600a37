/// <summary>
/// Languages with explicit int values 1 and 2; no member is zero.
/// </summary>
public enum Language : int
{
    ZH_CN = 1,
    EN_US = 2,
}
