/*
 * Holds cameras in order and lets callers look each one up by its MAC address string.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyriRen.Werks
{
  public class CCameraCollection : KeyedCollection<string, CCamera>
  {
    public CCameraCollection() : base() { }

    public CCameraCollection(IEnumerable<CCamera> cameras)
    {
      // Each camera goes through Add, so a second camera with an already-used MAC address makes
      // KeyedCollection throw ArgumentException.
      foreach (var cam in cameras)
        Add(cam);
    }

    protected override string GetKeyForItem(CCamera item)
    {
      return item.strMacAddress_Camera;
    }
  }
}
