/*
 * Maps each key string to the list of shortcut strings for it, built either from a native shortcut
 * table read as UTF-8 or from an existing dictionary.
 */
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
    /// Copies the native shortcuts while they are valid; a key that repeats gathers its shortcuts
    /// in one list.
    /// </summary>
    internal unsafe HorizonShortcuts(NativeShortcuts* shortcuts)
    {
      // For keys [A, B, A] with shortcuts [x, y, z], the result is A → [x, z] and B → [y].
      for (int i = 0; i < shortcuts->Count; i++)
      {
        string windowsKey = new ManagedString(shortcuts->WindowsKeys[i]).UTF8();
        List<string> translateShortcut;
        if (!this.TryGetValue(windowsKey, out translateShortcut))
        {
          translateShortcut = new List<string>();
          this[windowsKey] = translateShortcut;
        }
        translateShortcut.Add(new ManagedString(shortcuts->Shortcuts[i]).UTF8());
      }
    }

    public HorizonShortcuts(Dictionary<string, List<string>> that)
    {
      foreach(var entity in that)
      {
        // The lists are assigned by reference, so the source dictionary and this one share them.
        this[entity.Key] = entity.Value;
      }
    }
  }
}
