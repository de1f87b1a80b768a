// Stand-in for the process network's client library (namespaces ici, ici.ips); not the real one.
namespace ici
{
  public enum NodeState { Uninitialized, Online, Offline }

  public class IciNode
  {
    private readonly ips.IPS m_Ips;
    private NodeState m_State;

    internal IciNode(ips.IPS ips)
    {
      m_Ips = ips;
    }

    /// <summary>Setting the state raises the network's OnStateChange.</summary>
    public NodeState State
    {
      get { return m_State; }
      set
      {
        NodeState oldState = m_State;
        m_State = value;
        m_Ips.RaiseStateChange(this, value, oldState);
      }
    }
  }
}

namespace ici.ips
{
  public delegate void OnStateChangeDelegate(IciNode node, NodeState newState, NodeState oldState);

  public class IPS
  {
    public IPS()
    {
      MainNode = new IciNode(this);
    }

    public event OnStateChangeDelegate OnStateChange;

    public IciNode MainNode { get; private set; }

    internal void RaiseStateChange(IciNode node, NodeState newState, NodeState oldState)
    {
      if (OnStateChange != null)
      {
        OnStateChange(node, newState, oldState);
      }
    }
  }
}
