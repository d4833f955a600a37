/*
 * A named message that carries an optional body object and type string; the shorter constructors
 * chain into the three-argument one and pass null for what they omit. ToString prints name, body
 * and type, writing "null" for a missing body or type.
 */
using System;

public class FMessage : IMessage
{
    //消息类型
    private string m_name;
    //类型
    private string m_type;
    //承载的数据
    private object m_body;

    public FMessage(string name) : this(name, null, null) { }
    public FMessage(string name, object body) : this(name, body, null) { }
    public FMessage(string name, object body, string type)
    {
        m_name = name;
        m_body = body;
        m_type = type;
    }

    public override String ToString()
    {
        String msg = "Notification Name: " + Name;
        msg += "\nBody:" + ((Body == null) ? "null" : Body.ToString());
        msg += "\nType:" + ((Type == null) ? "null" : Type);
        return msg;
    }

    /// <summary>
    /// Name is fixed at construction, while Body and Type can be reassigned later.
    /// </summary>
    public virtual string Name { get { return m_name; } }

    /// <summary>
    /// 消息体
    /// </summary>
    public virtual object Body
    {
        get { return m_body; }
        set { m_body = value; }
    }

    public virtual string Type
    {
        get { return m_type; }
        set { m_type = value; }
    }
}
