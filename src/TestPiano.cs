using UnityEngine;

public class TestPiano : MonoBehaviour
{
  public Key[] m_Keys;

  // Use this for initialization
  void Start ()
  {
    // Every key is initialised with this piano before Update starts forwarding frames to it.
    foreach(Key k in m_Keys)
    {
      k.Init(this);
    }
  }
  
  // Update is called once per frame
  void Update ()
  {
    foreach(Key k in m_Keys)
    {
      k.Update();
    }
  }
}
