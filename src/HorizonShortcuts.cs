using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EvteTo.Horizon.Client.SDK
{
  [DefaultMember("Item")]
  public class HorizonShortcuts : Dictionary<string, List<string>>
  {
    internal HorizonShortcuts()
    {
    }

    /// <summary>
    /// Each key is copied, but the lists are shared with the source, so editing a list changes both
    /// maps.
    /// </summary>
    public HorizonShortcuts(Dictionary<string, List<string>> that)
    {
      foreach(var entity in that)
      {
        List<string> translateShortcut = entity.Value;
        string windowsKey = entity.Key;
        this[windowsKey] = translateShortcut;
      }
    }
  }
}
